/// <summary>
/// Movement state of a player: idle, move, jump, dash, jump dash, fall, climb or ledge grab.
/// </summary>
public enum MovementAction
{
    IDLE,
    MOVE,
    JUMP,
    DASH,
    JUMPDASH,
    FALL,
    CLIMB,
    LEDGEGRAB
}
