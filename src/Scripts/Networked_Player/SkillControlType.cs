/// <summary>
/// Input styles of a skill; for Passive, ScriptableSkill sets no casting state and parents the
/// spawned objects to the caster.
/// </summary>
public enum SkillControlType
{
    Standard,
    AreaOfEffect,
    Channel,
    HoldKeyDown,
    HoldAndReleaseKey,
    Passive
}
