/*
 * Weapon item asset that keeps its data consistent on editor validation. It forces the main-hand
 * slot, keeps base damage at least 1 and derives a read-only damage range. It also clamps the
 * take-out and swing sound indices to the clip arrays of the assigned weapon type and caches the
 * clips they select.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weapon_", menuName = "ScriptableObjects/Item/Equipment/Weapon", order = 4)]
public class ScriptableWeapon : ScriptableEquipment
{
    // Package that contains all the data important for the Scriptable Weapon proper behaviors for all systems.

    #region Data Fields

    public ScriptableCombatElement _combatElement;
	
	[Header("Weapon Visuals")]
	public Mesh weaponMesh;
	public Texture weaponTexture;

    #endregion
    #region Core

    public override void OnValidate()
    {
        base.OnValidate();
		// Reassigned on every validation, so a different slot chosen in the inspector doesn't stay
		// set.
		_equipType = ItemEquipType.MAINHAND;

        if(!(_weaponDamage > 0))
            _weaponDamage = 1;

        Validate_WeaponItem();
    }

    #endregion
    #region Internal 

    private void Validate_WeaponItem()
    {
        // Without a weapon type nothing below runs, so the range and cached clips keep their
        // previous values.
        if(!weaponType)
            return; // Ignore if not assigned...

        // Clamping
        if(this._damageBonus < 0)
            this._damageBonus = 0;

        // Calculation
        this._readonlyDamageRange.x = this._weaponDamage;
        // The upper bound adds the bonus plus 3: damage 10 with bonus 2 gives a range of 10 to 15.
        _readonlyDamageRange.y      = this._weaponDamage + _damageBonus + 3;

        if(this._weaponTakeOutSfxIndex < 0)
            this._weaponTakeOutSfxIndex = 0;

        if(this._weaponSwingSfxIndex < 0)
            this._weaponSwingSfxIndex = 0;

        // Indices are clamped into 0..Length-1; for example, a swing index of 5 with three clips
        // becomes 2.
        if(this._weaponTakeOutSfxIndex > weaponType._takeOutWeaponSfx.Length - 1)
            this._weaponTakeOutSfxIndex = weaponType._takeOutWeaponSfx.Length - 1;

        if(this._weaponSwingSfxIndex > weaponType._weaponSwingSfx.Length - 1)
            this._weaponSwingSfxIndex = weaponType._weaponSwingSfx.Length - 1;

        // An empty clip slot clears the cached clip instead of keeping an old one.
        if(weaponType._takeOutWeaponSfx[_weaponTakeOutSfxIndex])
            this._setWeaponTakeOutSfx   = weaponType._takeOutWeaponSfx[_weaponTakeOutSfxIndex];
        else
            this._setWeaponTakeOutSfx = null;

        if(weaponType._weaponSwingSfx[_weaponSwingSfxIndex])
            this._setWeaponSwingSfx     = weaponType._weaponSwingSfx[_weaponSwingSfxIndex];
        else
            this._setWeaponSwingSfx   = null;
    }

    #endregion
    #region Parameters

    [Header("Weapon Parameters")]
    public int _weaponDamage = 1;
    public int _damageBonus  = 0;

    [Space] 
    public Vector2Int _readonlyDamageRange = Vector2Int.zero;

    [Space]
    public ScriptableWeaponType weaponType = null;
    public ScriptableWeaponProjectileSet _weaponProjectileSet = null;
    public ColorAdjustShader_Profile _textureColorAdjust = new ColorAdjustShader_Profile { _hue = 1f, _brightness = 0f, _contrast = 1f, _saturation = 1f };
    public Color[] trailColors = { Color.white, Color.red };

    [Header("Weapon Audio")]
    public int _weaponTakeOutSfxIndex = 0;
    public AudioClip _setWeaponTakeOutSfx   = null;
    [Space]
    public int _weaponSwingSfxIndex = 0;
    public AudioClip _setWeaponSwingSfx     = null;


    #endregion
}
