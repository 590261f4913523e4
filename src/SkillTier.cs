/// <summary>
/// Three skill tiers; NOVICE is first, so it is the default value.
/// </summary>
public enum SkillTier
{
    NOVICE,
    CLASS,
    TIER2
}
