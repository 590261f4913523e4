/*
 * Everything one hit passes to ITakeDamage.Take_Damage. It holds the source's NetworkIdentity,
 * level difference, value, element and damage kinds, collider type, weight, force and direction,
 * crit and weapon level, condition slots and threat percent. It also holds the hit point and flags
 * such as _ignoreIFrames, _noHitStun and _noBlock.
 */
using Mirror;
using UnityEngine;

public struct DamageStruct
{
    public NetworkIdentity _netObj;
    public int _levelDifference;
    public int _damageValue;
    public ScriptableCombatElement _damageElement;
    public DamageType _damageType;
    public EntityDamageType _entityDamageType;
    public CombatColliderType _colliderType;
    public DamageWeight _damageWeight;
    public float _appliedForce;
    public bool _ignoreIFrames;
    public bool _isCriticalHit;
    public int _weaponlevel;
    public ConditionSlot[] _conditionSlots;
    public bool _forceConditionApply;
    public bool _noHitStun;
    public Vector3 _damageDirection;
    public float _threatPercent;
    public bool _forceOnly;
    public bool _isProjectileCollider;
    public bool _noBlock;
    public Vector3 _colliderHitPoint;
}
