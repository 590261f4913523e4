/*
 * Asset describing a playable class: a name, an icon, a block emission colour, a base skill array
 * and an ordered array of named tiers. Each tier carries its own skill array.
 */
using System;
using UnityEngine;

[Serializable] public class PlayerClassTier
{
    public string _classTierName = string.Empty;
    /// <summary>
    /// This array has no initializer; it is left to Unity serialization, unlike the string field
    /// above it.
    /// </summary>
    public ScriptableSkill[] _classTierSkills;
}

// ============================================================================================================
[CreateAssetMenu(fileName = "class_", menuName = "ScriptableObjects/Game Logic/Playable Class", order = 0)]
public class ScriptablePlayerBaseClass : ScriptableObject
{
    [Header("Class Parameters")]
    public string _className = string.Empty;
    public Sprite _classIcon = null;
    public Color _blockEmissionColor = Color.grey;

    [Space]
    public ScriptableSkill[] _classSkills;

    [Space]
    public PlayerClassTier[] _playerClassTiers;
}
