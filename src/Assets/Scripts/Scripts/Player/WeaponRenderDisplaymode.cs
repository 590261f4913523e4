/// <summary>
/// Which hand or hands a weapon is shown in: right, left or both.
/// </summary>
public enum WeaponRenderDisplaymode
{
    RIGHT,
    LEFT,
    DUAL
}
