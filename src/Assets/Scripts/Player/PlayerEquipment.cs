/*
 * Tracks a player's eight equipment slots and their vanity overrides, which change appearance
 * only, and keeps them in step across the network. The owning client edits the local _equips
 * dictionary in Init_EquipItem, Init_UnEquipItem and Init_TransmogItem. It then packs the
 * dictionary into an EquipSyncStruct of item names and modifier indices and sends it to the server
 * by command. The server stores the struct in a sync var, rebuilds its own _equips from it and
 * reruns stat calculations, while pure clients rebuild other players' _equips from the synced
 * structs every frame in Update. Server-side vanity clearing and the vanity particle effects go
 * through commands and client RPCs, and equip sounds share a cooldown timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// Flat, serializable snapshot of every slot: each tag is an item name that GameManager.LocateItem
/// resolves, and each modifier is the held item's _modifierIndex. A null or empty tag means an
/// empty slot. The same struct type is reused for vanity, where only tags are filled and the
/// modifiers stay 0.
/// </summary>
[System.Serializable]
public struct EquipSyncStruct
{
    public string _helmTag;
    public int _helmModifier;
    public string _chestTag;
    public int _chestModifier;
    public string _leggingTag;
    public int _leggingModifier;
    public string _capeTag;
    public int _capeModifier;
    public string _ringTag;
    public int _ringModifier;
    public string _weaponTag;
    public int _weaponModifier;
    public string _altWeaponTag;
    public int _altWeaponModifier;
    public string _shieldTag;
    public int _shieldModifier;
}

public class PlayerEquipment : NetworkBehaviour
{
    /// <summary>
    /// Picks which one-shot clip Init_EquipSfx plays; the byte base lets a random byte be cast
    /// straight to it.
    /// </summary>
    private enum EquipSfx : byte
    {
        EQUIP = 0,
        REMOVE = 1,
    }

    /// <summary>
    /// When set through Network_equipSyncStruct on the server, the value replicates to clients and
    /// OnEquipSyncChanged runs there.
    /// </summary>
    [Header("Player Equipment")]
    [SyncVar(hook = nameof(OnEquipSyncChanged))]
    public EquipSyncStruct _equipSyncStruct = new EquipSyncStruct();
    /// <summary>
    /// Vanity uses the same struct type but has no hook, so vanity changes play no equip sound;
    /// remote clients pick them up in Update.
    /// </summary>
    [SyncVar] public EquipSyncStruct _vanitySyncStruct = new EquipSyncStruct();
    /// <summary>
    /// Keyed by the fixed slot names added in Awake, and every method indexes it with those exact
    /// strings. A new slot needs an Awake entry, struct fields and a branch in each pack and unpack
    /// method.
    /// </summary>
    public Dictionary<string, EquipData> _equips = new Dictionary<string, EquipData>();

    /// <summary>
    /// Seconds since the last equip sound, counted up and clamped to 0.25 in Update. A sound plays
    /// only once the timer has reached 0.25, and playing resets it to 0. Starting at 0 also mutes
    /// sounds for the first quarter second after spawn.
    /// </summary>
    private float _equipSoundInitBuffer = 0;
    
    /// <summary>
    /// Sibling components on the same GameObject, cached once in Awake and used by every later
    /// method.
    /// </summary>
    private Player _player;
    private PlayerInventory _pInventory;
    private PlayerStats _pStats;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;
    private PlayerCombat _pCombat;
    private ChatBehaviour _cBehaviour;

    // SyncVar hook (must have two parameters for old and new value)
    public void OnEquipSyncChanged(EquipSyncStruct _old, EquipSyncStruct _new)
    {
        //no visuals... no cursed images and hooking
        if (!_pVisual._playerRaceModel) return;

        //Play Sound Through AudioSources Upon Equip
        Init_EquipSfx((EquipSfx)(byte)Random.Range(0, 1));
    }

    // Update Equip SFX for Non-Forced Events
    [ClientCallback] void Init_EquipSfx(EquipSfx _setSfx)
    {
        // The guards run in order: the client must be active and the local player object must
        // exist. This player must be the local one or share its map instance, and neither player
        // may be buffering. Last, the cooldown must have elapsed. A failed check drops the sound;
        // nothing is queued.
        if (!NetworkClient.active) return;

        //No MainPlayer Instance
        if (!Player._mainPlayer) return;

        //Not a LocalPlayer or in a MapInstance that is Visible
        if (!isLocalPlayer && Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance) { return; }

        //Local Player is Buffering or Remote Player is Buffering
        if (Player._mainPlayer._bufferingStatus || _player._bufferingStatus) { return; }

        //Below the Equip + Remove Cooldown
        if (_equipSoundInitBuffer < 0.25f) { return; }

        //Now play Sound
        switch (_setSfx)
        {
            case EquipSfx.EQUIP:
                // PlayOneShot on the shared general source lets clips overlap instead of cutting
                // each other off; both clips play at 0.75 volume.
                _pSound._aSrcGeneral.PlayOneShot(_pSound._equipSound, 0.75f);
                break;
            case EquipSfx.REMOVE:
                _pSound._aSrcGeneral.PlayOneShot(_pSound._unEquipSound, 0.75f);
                break;
        }

        //Reset Remove/Equip Cooldown
        _equipSoundInitBuffer = 0;
    }

    //Init Components
    private void Awake()
    {
        // GetComponent is called once here; every later method assumes these components sit on the
        // same GameObject.
        _player = GetComponent<Player>();
        _pInventory = GetComponent<PlayerInventory>();
        _pStats = GetComponent<PlayerStats>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pCombat = GetComponent<PlayerCombat>();
        _cBehaviour = GetComponent<ChatBehaviour>();

        //Init List
        _equips.Add("Helm", new EquipData { _heldItem = new ItemData() });
        // Each slot starts with an empty ItemData rather than null, so the first Init_Equip into a
        // slot still runs its removal branch. No removal message is sent, because _scriptableEquip
        // is still null.
        _equips.Add("Chest", new EquipData { _heldItem = new ItemData() });
        _equips.Add("Leggings", new EquipData { _heldItem = new ItemData() });
        _equips.Add("Cape", new EquipData { _heldItem = new ItemData() });
        _equips.Add("Ring", new EquipData { _heldItem = new ItemData() });
        _equips.Add("Weapon", new EquipData { _heldItem = new ItemData() });
        _equips.Add("Alt Weapon", new EquipData { _heldItem = new ItemData() });
        _equips.Add("Shield", new EquipData { _heldItem = new ItemData() });
    }

    //Variable Soft Control
    private void Update()
    {
        //Safety Check for 
        if (isClientOnly && Player._mainPlayer && Player._mainPlayer.Network_playerMapInstance == _player.Network_playerMapInstance)
        {
            // Runs only on pure clients, not the host, and only for players in the local player's
            // map instance. Each frame it rebuilds _equips from the synced structs. The host gets
            // the same rebuild directly inside the server commands.
            Set_EquipParams_BySyncStructs();
        }
        
        //Update Equip/Remove Buffer Timer... Eliminate Sound on Personal Equip
        if (_equipSoundInitBuffer < 0.25f) { _equipSoundInitBuffer += Time.deltaTime; }
        else if (_equipSoundInitBuffer > 0.25f) { _equipSoundInitBuffer = 0.25f; }
    }

    //Set Client Based on Server Info
    private void Set_EquipParams_BySyncStructs()
    {
        // The local player's own _equips is edited directly, so it is overwritten from the structs
        // only while buffering; other players' copies are rebuilt on every call.
        if (isLocalPlayer && !_player._bufferingStatus) { return; }

        //Helm
        if (!string.IsNullOrEmpty(_equipSyncStruct._helmTag))
        {
            // Only the modifier index is copied into the existing _heldItem; its name and other
            // fields are untouched. An empty tag clears _scriptableEquip but leaves _heldItem as
            // it was.
            _equips["Helm"]._heldItem._modifierIndex = _equipSyncStruct._helmModifier;
            // LocateItem resolves the tag to its scriptable asset. The explicit cast throws
            // InvalidCastException if the tag names an item of a different type.
            _equips["Helm"]._scriptableEquip = (ScriptableHelm)GameManager._current.LocateItem(_equipSyncStruct._helmTag);
        }
        else { _equips["Helm"]._scriptableEquip = null; }

        // Vanity is resolved separately and only sets _vanityEquip, so a slot can show one item
        // while a different item, or none, supplies its stats.
        if (!string.IsNullOrEmpty(_vanitySyncStruct._helmTag))
        {
            //Lift 
            _equips["Helm"]._vanityEquip = (ScriptableHelm)GameManager._current.LocateItem(_vanitySyncStruct._helmTag);
        }
        else { _equips["Helm"]._vanityEquip = null; }

        //Chestpiece
        if (!string.IsNullOrEmpty(_equipSyncStruct._chestTag))
        {
            _equips["Chest"]._heldItem._modifierIndex = _equipSyncStruct._chestModifier;
            _equips["Chest"]._scriptableEquip = (ScriptableChestpiece)GameManager._current.LocateItem(_equipSyncStruct._chestTag);
        }
        else { _equips["Chest"]._scriptableEquip = null; }

        if (!string.IsNullOrEmpty(_vanitySyncStruct._chestTag))
        {
            //Lift 
            _equips["Chest"]._vanityEquip = (ScriptableChestpiece)GameManager._current.LocateItem(_vanitySyncStruct._chestTag);
        }
        else { _equips["Chest"]._vanityEquip = null; }

        //Leggings
        if (!string.IsNullOrEmpty(_equipSyncStruct._leggingTag))
        {
            _equips["Leggings"]._heldItem._modifierIndex = _equipSyncStruct._leggingModifier;
            _equips["Leggings"]._scriptableEquip = (ScriptableLeggings)GameManager._current.LocateItem(_equipSyncStruct._leggingTag);
        }
        else { _equips["Leggings"]._scriptableEquip = null; }

        if (!string.IsNullOrEmpty(_vanitySyncStruct._leggingTag))
        {
            //Lift 
            _equips["Leggings"]._vanityEquip = (ScriptableLeggings)GameManager._current.LocateItem(_vanitySyncStruct._leggingTag);
        }
        else { _equips["Leggings"]._vanityEquip = null; }

        //Cape
        if (!string.IsNullOrEmpty(_equipSyncStruct._capeTag))
        {
            _equips["Cape"]._heldItem._modifierIndex = _equipSyncStruct._capeModifier;
            _equips["Cape"]._scriptableEquip = (ScriptableCape)GameManager._current.LocateItem(_equipSyncStruct._capeTag);
        }
        else { _equips["Cape"]._scriptableEquip = null; }

        if (!string.IsNullOrEmpty(_vanitySyncStruct._capeTag))
        {
            //Lift 
            _equips["Cape"]._vanityEquip = (ScriptableCape)GameManager._current.LocateItem(_vanitySyncStruct._capeTag);
        }
        else { _equips["Cape"]._vanityEquip = null; }

        //Ring
        if (!string.IsNullOrEmpty(_equipSyncStruct._ringTag))
        {
            // Only Helm, Chest, Leggings, Cape and Shield read vanity tags in this method; Ring,
            // Weapon and Alt Weapon take equip data only.
            _equips["Ring"]._heldItem._modifierIndex = _equipSyncStruct._ringModifier;
            _equips["Ring"]._scriptableEquip = (ScriptableRing)GameManager._current.LocateItem(_equipSyncStruct._ringTag);
        }
        else { _equips["Ring"]._scriptableEquip = null; }

        //Weapon
        if (!string.IsNullOrEmpty(_equipSyncStruct._weaponTag))
        {
            _equips["Weapon"]._heldItem._modifierIndex = _equipSyncStruct._weaponModifier;
            _equips["Weapon"]._scriptableEquip = (ScriptableWeapon)GameManager._current.LocateItem(_equipSyncStruct._weaponTag);
        }
        else { _equips["Weapon"]._scriptableEquip = null; }

        //AltWeapon
        if (!string.IsNullOrEmpty(_equipSyncStruct._altWeaponTag))
        {
            // The alt slot holds a second weapon, so it is cast to ScriptableWeapon like the main
            // slot.
            _equips["Alt Weapon"]._heldItem._modifierIndex = _equipSyncStruct._altWeaponModifier;
            _equips["Alt Weapon"]._scriptableEquip = (ScriptableWeapon)GameManager._current.LocateItem(_equipSyncStruct._altWeaponTag);
        }
        else { _equips["Alt Weapon"]._scriptableEquip = null; }

        //Shield
        if (!string.IsNullOrEmpty(_equipSyncStruct._shieldTag))
        {
            _equips["Shield"]._heldItem._modifierIndex = _equipSyncStruct._shieldModifier;
            _equips["Shield"]._scriptableEquip = (ScriptableShield)GameManager._current.LocateItem(_equipSyncStruct._shieldTag);
        }
        else { _equips["Shield"]._scriptableEquip = null; }

        if (!string.IsNullOrEmpty(_vanitySyncStruct._shieldTag))
        {
            //Lift 
            _equips["Shield"]._vanityEquip = (ScriptableShield)GameManager._current.LocateItem(_vanitySyncStruct._shieldTag);
        }
        else { _equips["Shield"]._vanityEquip = null; }
    }

    /* EQUIP CODE */
    //[Client] Get Initial Equip Data
    [ClientCallback] public void Init_EquipItem(ItemData _itemData)
    {
        // Entry point on the owning client. It returns silently when the client is inactive, the
        // inventory is empty, this is not the local player, or the item name does not resolve.
        if (!NetworkClient.active) return;

        //Attempt Equip if can Equip
        if (_pInventory._heldItems.Count == 0) { return; }

        //Skip if not mainPlayer
        if (!isLocalPlayer) { return; }

        ScriptableItem _scriptItem = GameManager._current.LocateItem(_itemData._itemName);
        if (!_scriptItem) { return; }

        //Refine ScriptEquip to Save Lines of Code
        ScriptableEquipment _scriptEquip = (ScriptableEquipment)_scriptItem;

        //Check if Alt Weapon for Swapping Weapons
        bool _altWeapon = (!_player._bufferingStatus && _pCombat._isUsingAltWeapon && _scriptEquip.GetType() == typeof(ScriptableWeapon)) || _itemData._isAltWeapon;

        // The item goes to the alt slot when the player is in alt-weapon mode, is not buffering
        // and the item is a weapon, or when the item is already flagged alt. Example: while
        // buffering, a saved alt weapon stays alt, but a plain weapon goes to Weapon even if alt
        // mode is on.
        _itemData._isEquipped = true;
        _itemData._isAltWeapon = _altWeapon;

        //Weapon
        if (_scriptItem.GetType() == typeof(ScriptableWeapon))
        {
            // Disarmed players cannot equip weapons; the prompt is shown and no coroutine starts.
            if (_pCombat._isDisarmed)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Disarmed");
                return;
            }

            //Alt Weapon
            if (_altWeapon) { StartCoroutine(Init_Equip("Alt Weapon", _itemData, _scriptEquip)); }
            //Weapon
            else { StartCoroutine(Init_Equip("Weapon", _itemData, _scriptEquip)); }
        }

        //Shield
        if (_scriptItem.GetType() == typeof(ScriptableShield))
        {
            // These checks compare exact types with GetType, so a subclass of ScriptableWeapon or
            // ScriptableShield would match none of them.
            StartCoroutine(Init_Equip("Shield", _itemData, _scriptEquip));
        }

        //Gear
        if (_scriptItem._itemType == ItemType.GEAR)
        {
            //Armor
            if (_scriptEquip._equipType == ItemEquipType.ARMOR)
            {
                // Armor is sent to the slot of its exact asset type; a GEAR item whose equip type
                // is not ARMOR starts no coroutine here.
                ScriptableArmor _scriptArmor = (ScriptableArmor)_scriptItem;

                //Helm
                if (_scriptArmor.GetType() == typeof(ScriptableHelm))
                {
                    StartCoroutine(Init_Equip("Helm", _itemData, _scriptEquip));
                }

                //Chest Piece
                if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
                {
                    StartCoroutine(Init_Equip("Chest", _itemData, _scriptEquip));
                }

                //Leggings
                if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
                {
                    StartCoroutine(Init_Equip("Leggings", _itemData, _scriptEquip));
                }

                //Cape
                if (_scriptArmor.GetType() == typeof(ScriptableCape))
                {
                    StartCoroutine(Init_Equip("Cape", _itemData, _scriptEquip));
                }

                //Ring
                if (_scriptArmor.GetType() == typeof(ScriptableRing))
                {
                    StartCoroutine(Init_Equip("Ring", _itemData, _scriptEquip));
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that swaps one slot. It unflags the previous occupant and clears the slot, waits
    /// one frame, then installs the new item. After that it saves, refreshes the UI and sends the
    /// struct. Anything reading _equips[_key] during that frame sees an empty slot.
    /// </summary>
    [ClientCallback] IEnumerator Init_Equip(string _key, ItemData _itemData, ScriptableEquipment _scriptEquip)
    {
        //Remove Current Item in Equipped Slot
        if (_equips[_key]._heldItem != null)
        {
            // The old ItemData object is unflagged in place, so any other holder of that reference
            // sees it as unequipped.
            _equips[_key]._heldItem._isEquipped = false;
            _equips[_key]._heldItem._isAltWeapon = false;

            //Send Message to Local Player if ScriptableEquip is not Null
            if (!_player._bufferingStatus && _equips[_key]._scriptableEquip)
            {
                // No removal line is posted while buffering, or for the Awake placeholder, whose
                // _scriptableEquip is null.
                _cBehaviour.Init_GameLogicMessage("Removed " + _equips[_key]._scriptableEquip._itemName + ".");
            }
        }

        //Overide Equipment Slot with Held Item Under Main Player
        _equips[_key]._scriptableEquip = null;
        _equips[_key]._heldItem = null;

        // Waits one frame with the slot empty before the new item is installed.
        yield return null;

        //Set Values
        _equips[_key]._scriptableEquip = _scriptEquip;
        // Equipping drops any vanity on this slot locally; the server-side vanity tag is cleared
        // by Cmd_QueryEquipChange_VanityCheck below.
        _equips[_key]._vanityEquip = null;
        _equips[_key]._heldItem = _itemData;

        //Finally, Save Data
        if (!_player._bufferingStatus)
        {
            //Remove Current Vanity
            Cmd_QueryEquipChange_VanityCheck(_key);
            //Send Equip Message
            _cBehaviour.Init_GameLogicMessage("Equipped " + _itemData._itemName + ".");
            // Chat, vanity clearing and saving are skipped while buffering, so reapplying saved
            // gear during a load neither saves again nor posts messages. The UI refresh and struct
            // sync still run.
            ProfileDataManager._current.Save_ProfileData();
        }
        //Update Layout
        TabMenu._current._itemCell.Refresh_EquipCells();

        //Send/Sync EquipStructs
        Init_SendEquipStruct();
    }

    //UnEquipCode
    [ClientCallback] public void Init_UnEquipItem(ItemData _itemData)
    {
        // Uses the same guards as Init_EquipItem: inactive client, empty inventory, non-local
        // player or an unresolved item all return silently.
        if (!NetworkClient.active) return;

        if (_pInventory._heldItems.Count == 0) { return; }
        //Skip if not mainPlayer
        if (!isLocalPlayer) { return; }

        ScriptableItem _scriptItem = GameManager._current.LocateItem(_itemData._itemName);
        if (!_scriptItem) { return; }

        //Refine ScriptEquip to Save Lines of Code
        ScriptableEquipment _scriptEquip = (ScriptableEquipment)_scriptItem;

        //Alt Weapon
        bool _altWeapon = (_itemData._isAltWeapon && _scriptEquip.GetType() == typeof(ScriptableWeapon));
        //Default Weapon Key
        string _key = string.Empty;

        //Weapon 
        if (_scriptItem.GetType() == typeof(ScriptableWeapon))
        {
            // Disarm blocks unequipping a weapon as well as equipping one.
            if (_pCombat._isDisarmed)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Disarmed");
                return;
            }

            // The slot comes from the item's own _isAltWeapon flag, not the current combat mode,
            // so a weapon is removed from the slot it was put in.
            if(_altWeapon) { _key = "Alt Weapon"; }
            else { _key = "Weapon"; }
        }

        //Shield
        if (_scriptItem.GetType() == typeof(ScriptableShield)) // LOCALIZED LOGIC (UnEquip is based on what is equipped).
        {
            _key = "Shield";
        }

        //Gear
        if (_scriptItem._itemType == ItemType.GEAR)
        {
            //Armor
            if (_scriptEquip._equipType == ItemEquipType.ARMOR)
            {
                ScriptableArmor _scriptArmor = (ScriptableArmor)_scriptItem;

                //Helm
                if (_scriptArmor.GetType() == typeof(ScriptableHelm)) { _key = "Helm"; }
                //Chest Piece
                if (_scriptArmor.GetType() == typeof(ScriptableChestpiece)) { _key = "Chest"; }
                //Leggings
                if (_scriptArmor.GetType() == typeof(ScriptableLeggings)) { _key = "Leggings"; }
                //Cape
                if (_scriptArmor.GetType() == typeof(ScriptableCape)) { _key = "Cape"; }
                //Ring
                if (_scriptArmor.GetType() == typeof(ScriptableRing)) { _key = "Ring"; }
            }
        }

        //UnEquip Code
        _itemData._isEquipped = false;
        _itemData._isAltWeapon = false;
        // Unlike equipping, the slot is cleared at once without a frame wait, and it is left null
        // rather than refilled with a placeholder. Init_Equip's null check handles this when the
        // slot is filled again.
        _equips[_key]._scriptableEquip = null;
        _equips[_key]._vanityEquip = null;
        _equips[_key]._heldItem = null;

        if (!_player._bufferingStatus)
        {
            // Removing an item also asks the server to clear that slot's vanity tag, so vanity
            // does not stay on an emptied slot.
            Cmd_QueryEquipChange_VanityCheck(_key);
            //Finally, Save Data
            ProfileDataManager._current.Save_ProfileData();
        }

        //Refresh Item Cells
        TabMenu._current._itemCell.Refresh_EquipCells();

        //Send/Sync EquipStructs
        Init_SendEquipStruct();
    }

    //[Client]
    [ClientCallback] void Init_SendEquipStruct()
    {
        if (!NetworkClient.active) return;

        // Starts from a default struct, so empty slots send null tags and 0 modifiers, which
        // Set_EquipParams_BySyncStructs reads as empty through IsNullOrEmpty.
        EquipSyncStruct _newEquipStruct = new EquipSyncStruct();

        // Every slot is packed on each call, so the server receives the whole loadout, not a
        // delta; changing one slot resends all eight.
        if (_equips["Helm"]._heldItem != null)
        {
            _newEquipStruct._helmTag = _equips["Helm"]._heldItem._itemName;
            _newEquipStruct._helmModifier = _equips["Helm"]._heldItem._modifierIndex;
        }
        if (_equips["Chest"]._heldItem != null)
        {
            _newEquipStruct._chestTag = _equips["Chest"]._heldItem._itemName;
            _newEquipStruct._chestModifier = _equips["Chest"]._heldItem._modifierIndex;
        }
        if (_equips["Leggings"]._heldItem != null)
        {
            _newEquipStruct._leggingTag = _equips["Leggings"]._heldItem._itemName;
            _newEquipStruct._leggingModifier = _equips["Leggings"]._heldItem._modifierIndex;
        }
        if (_equips["Cape"]._heldItem != null)
        {
            _newEquipStruct._capeTag = _equips["Cape"]._heldItem._itemName;
            _newEquipStruct._capeModifier = _equips["Cape"]._heldItem._modifierIndex;
        }
        if (_equips["Ring"]._heldItem != null)
        {
            _newEquipStruct._ringTag = _equips["Ring"]._heldItem._itemName;
            _newEquipStruct._ringModifier = _equips["Ring"]._heldItem._modifierIndex;
        }
        if (_equips["Weapon"]._heldItem != null)
        {
            _newEquipStruct._weaponTag = _equips["Weapon"]._heldItem._itemName;
            _newEquipStruct._weaponModifier = _equips["Weapon"]._heldItem._modifierIndex;
        }
        if (_equips["Alt Weapon"]._heldItem != null)
        {
            _newEquipStruct._altWeaponTag = _equips["Alt Weapon"]._heldItem._itemName;
            _newEquipStruct._altWeaponModifier = _equips["Alt Weapon"]._heldItem._modifierIndex;
        }
        if (_equips["Shield"]._heldItem != null)
        {
            _newEquipStruct._shieldTag = _equips["Shield"]._heldItem._itemName;
            _newEquipStruct._shieldModifier = _equips["Shield"]._heldItem._modifierIndex;
        }

        //Send CMD
        Cmd_SyncEquipStruct(_newEquipStruct);
    }

    //[Command] Sync Server Struct and Updates on Client
    [Command]
    public void Cmd_SyncEquipStruct(EquipSyncStruct _newStruct)
    {
        //Update Server Values for Sync to Clients
        Network_equipSyncStruct = _newStruct;

        //Override Server Script for Correct Client Update in Same Frame
        Set_EquipParams_BySyncStructs();
        // Stats are recomputed only after _equips has been rebuilt from the new struct; reversing
        // these two calls would calculate from the previous loadout.
        _pStats.Apply_StatCalculations();
    }

    //[Command] Sync Server Struct and Updates on Client
    [Command]
    public void Cmd_SyncVanityStruct(EquipSyncStruct _newStruct)
    {
        //Update Server Values for Sync to Clients
        Network_vanitySyncStruct = _newStruct;
        //Override Server Script for Correct Client Update in Same Frame
        Set_EquipParams_BySyncStructs();
        // Same sequence as the equip command: rebuild _equips from the structs, then rerun stat
        // calculations.
        _pStats.Apply_StatCalculations();
    }

    //[Command] Init Vanity Effect... Relays Values
    [Command] void Cmd_InitVanityInitEffect()
    {
        // The server only relays here; the effect plays on each client through the RPC, which does
        // its own visibility checks.
        Rpc_InitVanityInitEffect();
    }

    //[Command] Find Vanity Removal... Call Server
    [Command]
    public void Cmd_QueryEquipChange_VanityCheck(string _key)
    {
        //Call Message Based on Slot.
        EquipSyncStruct newStruct = _vanitySyncStruct;

        // The current vanity struct is copied first and written back whole at the end; while the
        // player is buffering, nothing changes.
        if (_player._bufferingStatus) { return; }

        // Ring, Weapon and Alt Weapon have no case, so for them the unchanged struct is simply
        // written back.
        switch (_key)
        {
            case "Helm":
                // The tag is blanked every time, but the message and removal effect fire only if a
                // vanity tag was there. Example: equipping a helm with no helm vanity sends
                // neither.
                newStruct._helmTag = "";
                //Send Chat Message if Vanity is Removed
                if (!string.IsNullOrEmpty(_vanitySyncStruct._helmTag))
                {
                    _cBehaviour.Target_RecieveMessage("The Vanity in the Helmet Slot dissipates.");
                    Rpc_InitVanityRemovalEffect();
                }
                break;
            case "Chest":
                newStruct._chestTag = "";
                //Send Chat Message if Vanity is Removed
                if (!string.IsNullOrEmpty(_vanitySyncStruct._chestTag))
                {
                    _cBehaviour.Target_RecieveMessage("The Vanity in the Chestpiece Slot dissipates.");
                    Rpc_InitVanityRemovalEffect();
                }
                break;
            case "Leggings":
                newStruct._leggingTag = "";
                //Send Chat Message if Vanity is Removed
                if (!string.IsNullOrEmpty(_vanitySyncStruct._leggingTag))
                {
                    _cBehaviour.Target_RecieveMessage("The Vanity in the Leggings Slot dissipates.");
                    Rpc_InitVanityRemovalEffect();
                }
                break;
            case "Cape":
                newStruct._capeTag = "";
                //Send Chat Message if Vanity is Removed
                if (!string.IsNullOrEmpty(_vanitySyncStruct._capeTag))
                {
                    _cBehaviour.Target_RecieveMessage("The Vanity in the Cape Slot dissipates.");
                    Rpc_InitVanityRemovalEffect();
                }
                break;
            case "Shield":
                newStruct._shieldTag = "";
                //Send Chat Message if Vanity is Removed
                if (!string.IsNullOrEmpty(_vanitySyncStruct._shieldTag))
                {
                    _cBehaviour.Target_RecieveMessage("The Vanity in the Shield Slot dissipates.");
                    Rpc_InitVanityRemovalEffect();
                }
                break;
        }

        //Sync Value
        Network_vanitySyncStruct = newStruct;
    }

    //[ClientRpc] Vanity Init Particle
    [ClientRpc]
    void Rpc_InitVanityInitEffect()
    {
        //No MainPlayer Instance
        if (!Player._mainPlayer) return;

        //Not a LocalPlayer or in a MapInstance that is Visible
        if (!isLocalPlayer && Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance) { return; }

        //Local Player is Buffering or Remote Player is Buffering
        if (Player._mainPlayer._bufferingStatus || _player._bufferingStatus) { return; }
       
        //Reset Visual
        _pVisual._vanity_initEffectObject.SetActive(false);
        // Turning the object off and on again restarts the effect even if it is still active from
        // an earlier use.
        _pVisual._vanity_initEffectObject.SetActive(true);

        //Check if MainPlayer for InventoryActions
        if (_player == Player._mainPlayer)
        {
            // The inventory-panel particle plays only for the local player's own object; calling
            // Stop before Play restarts a system that is already playing.
            TabMenu._current._itemCell._vanityInitEffect.SetActive(true);
            TabMenu._current._itemCell._vanityInitEffect.GetComponent<ParticleSystem>().Stop();
            TabMenu._current._itemCell._vanityInitEffect.GetComponent<ParticleSystem>().Play();
        }
    }

    //[ClientRpc] Vanity Removal Particle
    [ClientRpc]
    public void Rpc_InitVanityRemovalEffect()
    {
        //No MainPlayer Instance
        if (!Player._mainPlayer) return;

        //Not a LocalPlayer or in a MapInstance that is Visible
        if (!isLocalPlayer && Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance) { return; }

        //Local Player is Buffering or Remote Player is Buffering
        if (Player._mainPlayer._bufferingStatus || _player._bufferingStatus) { return; }

        //Reset Visual
        _pVisual._vanity_removeEffectObject.SetActive(false);
        // Same off-then-on restart as the init effect, using the removal effect object.
        _pVisual._vanity_removeEffectObject.SetActive(true);

        //Check if MainPlayer for InventoryActions
        if (_player == Player._mainPlayer)
        {
            // Panel feedback again plays only for the local player, restarted with Stop then Play.
            TabMenu._current._itemCell._vanityRemoveEffect.SetActive(true);
            TabMenu._current._itemCell._vanityRemoveEffect.GetComponent<ParticleSystem>().Stop();
            TabMenu._current._itemCell._vanityRemoveEffect.GetComponent<ParticleSystem>().Play();
        }

    }

    //[Client] Apply Vanity to an Equip Slot
    [ClientCallback] public void Init_TransmogItem(ItemData _itemData)
    {
        // Uses the same guards as equipping: inactive client, empty inventory, non-local player or
        // an unresolved item all return.
        if (!NetworkClient.active) return;

        if (_pInventory._heldItems.Count == 0) { return; }
        //Skip if not mainPlayer
        if (!isLocalPlayer) { return; }

        ScriptableItem _scriptItem = GameManager._current.LocateItem(_itemData._itemName);
        if (!_scriptItem) { return; }

        //Need at Least 1 Stone
        int _stoneCount = Get_StoneCount();
        //Return if No Stones
        if (_stoneCount <= 0)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Not Enough Illusion Stones");
            return;
        }

        //Consume 1 Stone
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            // The count above sums every stack, but only the first stack named Illusion Stone
            // loses one here.
            if (_pInventory._heldItems[i]._itemName == "Illusion Stone")
            {
                //Prepare Local Inventory Data (Remove 1 Held Stone)
                _pInventory.Remove_Item(_pInventory._heldItems[i], 1);
                break;
            }
        }

        //Refine ScriptEquip to Save Lines of Code
        ScriptableEquipment _scriptEquip = (ScriptableEquipment)_scriptItem;

        //Default Key
        string _key = string.Empty;

        //Gear
        if (_scriptItem._itemType == ItemType.GEAR)
        {
            //Armor
            if (_scriptEquip._equipType == ItemEquipType.ARMOR)
            {
                // Rings are not listed, so only Helm, Chest, Leggings, Cape and Shield can be
                // given a vanity item here.
                ScriptableArmor _scriptArmor = (ScriptableArmor)_scriptItem;

                //Helm
                if (_scriptArmor.GetType() == typeof(ScriptableHelm)) { _key = "Helm"; }
                //Chest Piece
                if (_scriptArmor.GetType() == typeof(ScriptableChestpiece)) { _key = "Chest"; }
                //Leggings
                if (_scriptArmor.GetType() == typeof(ScriptableLeggings)) { _key = "Leggings"; }
                //Cape
                if (_scriptArmor.GetType() == typeof(ScriptableCape)) { _key = "Cape"; }
            }
        }

        //Shield
        if (_scriptItem.GetType() == typeof(ScriptableShield)) // LOCALIZED LOGIC (Transmog is based on what is equipped).
        {
            _key = "Shield";
        }

        // Only _vanityEquip changes, while the equipped item and its stats stay. The slot is set
        // locally first so the UI refresh shows it at once, then the full vanity struct goes to
        // the server.
        _equips[_key]._vanityEquip = _scriptEquip;

        //Refresh Item Cells
        TabMenu._current._itemCell.Refresh_EquipCells();

        //VFX Start
        Cmd_InitVanityInitEffect();

        //Send/Sync EquipStructs
        Init_SendVanityStruct();
    }

    //Init_SendVanityStruct
    [ClientCallback] void Init_SendVanityStruct()
    {
        if (!NetworkClient.active) return;

        // Only tags are filled, because vanity carries no modifier; the modifier fields stay 0.
        EquipSyncStruct _newEquipStruct = new EquipSyncStruct();

        // All eight slots are packed, so the server's vanity struct is replaced whole on each
        // send.
        if (_equips["Helm"]._vanityEquip != null)
        {
            _newEquipStruct._helmTag = _equips["Helm"]._vanityEquip._itemName;
        }
        if (_equips["Chest"]._vanityEquip != null)
        {
            _newEquipStruct._chestTag = _equips["Chest"]._vanityEquip._itemName;
        }
        if (_equips["Leggings"]._vanityEquip != null)
        {
            _newEquipStruct._leggingTag = _equips["Leggings"]._vanityEquip._itemName;
        }
        if (_equips["Cape"]._vanityEquip != null)
        {
            _newEquipStruct._capeTag = _equips["Cape"]._vanityEquip._itemName;
        }
        if (_equips["Ring"]._vanityEquip != null)
        {
            _newEquipStruct._ringTag = _equips["Ring"]._vanityEquip._itemName;
        }
        if (_equips["Weapon"]._vanityEquip != null)
        {
            _newEquipStruct._weaponTag = _equips["Weapon"]._vanityEquip._itemName;
        }
        if (_equips["Alt Weapon"]._vanityEquip != null)
        {
            _newEquipStruct._altWeaponTag = _equips["Alt Weapon"]._vanityEquip._itemName;
        }
        if (_equips["Shield"]._vanityEquip != null)
        {
            _newEquipStruct._shieldTag = _equips["Shield"]._vanityEquip._itemName;
        }

        //Send CMD
        Cmd_SyncVanityStruct(_newEquipStruct);
    }

    //Stone Count for Further Logic
    internal static int Get_StoneCount()
    {
        // Static, and it always reads the local player's inventory, not this component's, so every
        // instance gets the same result; Player._mainPlayer must exist.
        PlayerInventory _inventory = Player._mainPlayer.GetComponent<PlayerInventory>();

        int _stoneCount = 0;

        for (int i = 0; i < _inventory._heldItems.Count; i++)
        {
            //Stone Found... Add Stones to Counter
            if (_inventory._heldItems[i]._itemName == "Illusion Stone")
            {
                // Quantities from every matching stack are summed; for example, stacks of 3 and 2
                // give 5.
                _stoneCount += _inventory._heldItems[i]._quantity;
            }
        }

        return _stoneCount;
    }

    #region Weaver
    /// <summary>
    /// Assigning through this property rather than the field passes bit 1 and the
    /// OnEquipSyncChanged hook to the sync-var setter, so the change is marked for replication.
    /// </summary>
    public EquipSyncStruct Network_equipSyncStruct { get => _equipSyncStruct; set => GeneratedSyncVarSetter(value, ref _equipSyncStruct, 1UL, OnEquipSyncChanged); }
    /// <summary>
    /// Vanity passes its own bit, 2, and no hook, so it is tracked separately from the equip
    /// struct.
    /// </summary>
    public EquipSyncStruct Network_vanitySyncStruct { get => _vanitySyncStruct; set => GeneratedSyncVarSetter(value, ref _vanitySyncStruct, 2UL, null); }
    #endregion
}
