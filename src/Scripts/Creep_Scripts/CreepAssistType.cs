/// <summary>
/// Which creeps a creep helps: other creeps, the same creep, or none.
/// </summary>
public enum CreepAssistType
{
    ASSIST_OTHER_CREEPS,
    ASSIST_SAME_CREEP,
    NO_ASSISTANCE
}
