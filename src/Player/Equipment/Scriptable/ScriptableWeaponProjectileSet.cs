using UnityEngine;

// Package that contains all the data important for the Scriptable Weapon Projectile Set proper behavior for all systems.

[CreateAssetMenu(fileName = "weaponProjectileSet_", menuName = "ScriptableObjects/Item/Equipment/WeaponProjectileSet", order = 5)]
public class ScriptableWeaponProjectileSet : ScriptableObject
{
    #region DataFields

    [Header("Weapon Projectile Set")]
    public GameObject[] _projectileObjects;
    public ScriptableItem _ammunitionItem = null;
    #endregion
    #region Core

    #endregion
    #region Internal 

    #endregion
}
