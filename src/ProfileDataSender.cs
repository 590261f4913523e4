/*
 * Carries a player's saved character from client to server and builds the networked player from
 * it. On the client, a guarded coroutine waits for the connection to be ready, then sends one
 * PlayerProfileDataMessage built from the local character file and the entered password. On the
 * server, the registered handler starts a coroutine that checks version and password outside solo
 * mode and spawns the player prefab for the connection. It then applies stats, quest progress,
 * appearance, inventory, stat calculations and skills in that order, waiting 0.65 s before each
 * step and stopping if the connection has gone. The last step announces the player and sends them
 * to the hub map.
 */
using UnityEngine;
using Mirror;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

public class ProfileDataSender : MonoBehaviour
{
    //setup
    private AtlyssNetworkManager _nM;
    /// <summary>
    /// Caches the network manager on the same GameObject; the server coroutine takes its player
    /// prefab and map instance manager from here.
    /// </summary>
    private void Awake() => _nM = GetComponent<AtlyssNetworkManager>();
    /// <summary>
    /// Must run on the server before any profile message arrives, or the message has no handler;
    /// the true argument makes Mirror require an authenticated connection for this message.
    /// </summary>
    public void Init_RegisterProfileMessage() => NetworkServer.RegisterHandler<PlayerProfileDataMessage>(OnRecieve_PlayerProfileData, true);

    //client stuff
    private bool _isSendingData = false;

    [ClientCallback]
    public void Client_SendCharacterFileData()
    {
        if (!NetworkClient.active) return;

        // The flag stays set from the start of a send until 1.5 s after the message goes out, so
        // repeated calls in that span do nothing and only one message is sent.
        if (_isSendingData) return;
        StartCoroutine(Init_ClientConnectionToServer());
        // The load screen is shown as soon as the send begins, before the client is ready.
        LoadSceneManager._current.Init_LoadScreen();
        _isSendingData = true;
    }

    [ClientCallback]
    IEnumerator Init_ClientConnectionToServer()
    {
        if (!NetworkClient.active) yield break;


        // The message is only sent once the client reports ready, and then after a further short
        // delay.
        yield return new WaitUntil(() => NetworkClient.ready);
        yield return new WaitForSeconds(.35f);
        OnSend_CharacterFileData();
        // The guard flag is cleared only after this extra wait, not right after the send.
        yield return new WaitForSeconds(1.5f);
        _isSendingData = false;
    }

    [ClientCallback]
    void OnSend_CharacterFileData()
    {
        if (!NetworkClient.active) return;

        ProfileDataManager PDM = ProfileDataManager._current;

        // Every field comes from the currently loaded character file except the password, which is
        // the one held on the network manager and is compared by the server to its own.
        PlayerProfileDataMessage _message = new()
        {
            _nickName = PDM._characterFile._nickName,
            _version = PDM._characterFile._version,
            _password = AtlyssNetworkManager._current._sentPassword,
            _currency = PDM._characterFile._currency,
            _isAltWeaponEquipped = PDM._characterFile._isAltWeaponEquipped,
            _vanityStruct = PDM._characterFile._vanityStruct,
            _statsProfile = PDM._characterFile._statsProfile,
            _appearanceProfile = PDM._characterFile._appearanceProfile,
            _skillsProfile = PDM._characterFile._skillsProfile,
        };
        NetworkClient.connection.Send(_message);
    }
    /// <summary>
    /// When set, the server resets skill points for any profile whose version string differs from
    /// Application.version; see the end of Assign_PlayerSkill.
    /// </summary>
    public bool _resetSkillPointsOnNewVersion = false;

    //server stuff
    [ServerCallback]
    void OnRecieve_PlayerProfileData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;

        // The work runs in a coroutine so spawning and the profile steps can be spread out with
        // waits.
        StartCoroutine(Assign_PlayerData(_conn, _message));
    }

    [ServerCallback]
    IEnumerator Assign_PlayerData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) yield break;


        HostConsole._current.New_LogMessage($"Profile player data recieved from connection ID {_conn.connectionId}.");

        //delayed stuff
        if (!AtlyssNetworkManager._current._soloMode)
        {
            // Outside solo mode, an empty version string gets the connection dropped; the version
            // is not compared with Application.version at this point.
            if (_message._version == string.Empty)
            {
                HostConsole._current.New_LogMessage($"kicked connection ID {_conn.connectionId}: no version key sent.");
                _conn.Disconnect();
                yield break;
            }
            // The password only matters when the server has one set; with an empty server password
            // any sent password passes.
            if (_message._password != AtlyssNetworkManager._current._serverPassword && AtlyssNetworkManager._current._serverPassword != string.Empty)
            {
                HostConsole._current.New_LogMessage($"kicked connection ID {_conn.connectionId}: incorrect password.");
                _conn.Disconnect();
                yield break;
            }
        }



        // Each step below follows a wait and a recheck that the connection is still listed in
        // NetworkServer.connections; if the client has left, the coroutine stops there and none of
        // the later steps run.
        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        GameObject _inst = Instantiate(_nM.playerPrefab);
        Player _player = _inst.GetComponent<Player>();
        PlayerInventory _pInventory = _player.GetComponent<PlayerInventory>();
        PlayerCombat _pCombat = _player.GetComponent<PlayerCombat>();
        PlayerStats _pStats = _player.GetComponent<PlayerStats>();
        PlayerVisual _pVisual = _player.GetComponent<PlayerVisual>();
        PlayerCasting _pCasting = _player.GetComponent<PlayerCasting>();
        PlayerQuesting _pQuest = _player.GetComponent<PlayerQuesting>();

        // The new player starts flagged as loading and connecting before it is attached to the
        // connection.
        _player.Network_currentGameCondition = GameCondition.LOADING_GAME;
        _player.Network_currentPlayerCondition = PlayerCondition.CONNECTING;

        // Attaching the instance makes it this client's player object; the Assign_ steps that
        // follow set synced values on this already added object.
        NetworkServer.AddPlayerForConnection(_conn, _inst);
        NetworkServer.SetClientReady(_conn);


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        // Stats come first because they set the nickname, level and class; every later log line
        // reads _player._nickname.
        Assign_PlayerStats(_player, _pStats, _message);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Stats profile applied for {_player._nickname}.");


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        Assign_QuestProgressData(_pQuest);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Quest Progression profile applied for {_player._nickname}.");


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        Assign_PlayerVisual(_pVisual, _message);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Visual profile applied for {_player._nickname}.");


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        Assign_PlayerInventory(_pInventory, _message);
        _pCombat.Network_isUsingAltWeapon = _message._isAltWeaponEquipped;
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Inventory profile applied for {_player._nickname}.");


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        // Stat calculations run only after stats and inventory are in place; if the prefab has no
        // PlayerStats, the coroutine ends here, so skills and the join announcement are skipped.
        if (_pStats)
        {
            _pStats.Apply_StatCalculations();
            HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Initial Stat calculations applied for {_player._nickname}.");
        }
        else yield break;


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        Assign_PlayerSkill(_pCasting, _message);
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] Skills applied for {_player._nickname}.");


        yield return new WaitForSeconds(.65f);

        if (_conn == null || !NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;
        // A destroyed instance also stops the join before the player is listed or moved.
        if (_inst == null) yield break;
        HostConsole._current.New_LogMessage($"[ID {_conn.connectionId}] {_player._nickname} connected to the server.");
        HostConsole._current.Create_PeerListEntry(_conn.connectionId, _player);
        if (!AtlyssNetworkManager._current._soloMode)
        {
            HostConsole._current.Init_ServerMessage($"{_player._nickname} connected to the server.");
        }
        _inst.name = string.Format("{0} (connID: {1})", _player._nickname, _conn.connectionId);

        // When no map instances are loaded yet, for example for the first player to join, the hub
        // subscene is loaded before the peer is sent there.
        if (_nM._mapInstanceManager._loadedInstances.Count <= 0)
        {
            _nM._mapInstanceManager.Init_LoadSubScene(_nM._mapInstanceManager._hubMap);
        }

        // Each joining player is sent to the hub map's main spawn point at normal difficulty.
        _nM._mapInstanceManager.Init_SendPeer_ToScene(_conn, string.Empty, _nM._mapInstanceManager._hubMap, _nM._mapInstanceManager._hubMainSpawnPointTag, ZoneDifficulty.NORMAL);
    }

    [ServerCallback]
    void Assign_PlayerStats(Player _player, PlayerStats _pStats, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;

        PlayerStats_Profile _profile = _message._statsProfile;
        // A nickname that is null, empty, whitespace-only or contains '<' or '>' is replaced by
        // the literal text "null".
        string sentNickName = _message._nickName;

        //nickname
        if (!(!string.IsNullOrWhiteSpace(sentNickName) && !sentNickName.Contains('<') && !sentNickName.Contains('>')) || sentNickName == string.Empty)
            sentNickName = "null";

        //exp check
        int _expLevel = _profile._currentLevel;
        // The level is clamped to 1..max, then the experience is capped just below the curve value
        // for that level. Example: if the curve gives 1000 at level 10 and 1200 is sent, exp
        // becomes 995.
        int _curExp = _profile._currentExp;

        if (_expLevel > GameManager._current._statLogics._maxMainLevel)
        {
            _expLevel = GameManager._current._statLogics._maxMainLevel;
        }
        if (_expLevel <= 0) _expLevel = 1;
        if (_curExp >= GameManager._current._statLogics._experienceCurve.Evaluate(_expLevel))
        {
            // The curve value is cast to int before 5 is subtracted.
            _curExp = (int)GameManager._current._statLogics._experienceCurve.Evaluate(_expLevel) - 5;
        }


        //assign stat logic
        _player.Network_nickname = sentNickName;
        _pStats.Network_currentLevel = _expLevel;
        _pStats.Network_currentExp = _curExp;


        // An empty class ID leaves the synced class as it was.
        if (_profile._classID != string.Empty)
        {
            _pStats.Network_syncClass = _profile._classID;
        }




        //point check
        //skillpoints
        int sentSkillPoints = _profile._skillPoints;

        // Allowed skill points are skillPointsEachLevel for each even s in 0..level-1, that is
        // every other level starting with the first. Example: level 5 gives s = 0, 2, 4, so 3
        // times the per-level amount; level 4 gives 2 times. Sent points above this are cut down.
        int pointsOwned = 0;
        for (int s = 0; s < _expLevel; s++)
        {
            if (s % 2 == 0)
            {
                pointsOwned += GameManager._current._statLogics._skillPointsEachLevel;
            }
        }
        if (sentSkillPoints > pointsOwned)
        {
            sentSkillPoints = pointsOwned;
        }


        //stat points
        int sentStatPoints = _profile._attributePoints;

        // Allowed attribute points are attributePointsEachLevel for each level after the first,
        // plus 6. Example with 2 per level at level 4: 3 × 2 + 6 = 12.
        int statPointsOwned = ((_expLevel - 1) * GameManager._current._statLogics._attributePointsEachLevel);
        statPointsOwned += 6;

        if (sentStatPoints > statPointsOwned)
        {
            sentStatPoints = statPointsOwned;
        }
        // At level 1 the count is forced to 6 whatever was sent, including values below 6.
        if (_expLevel == 1) sentStatPoints = 6;

        //assign
        _pStats.Network_currentSkillPoints = sentSkillPoints;
        _pStats.Network_currentAttributePoints = sentStatPoints;


        //assign attribute to player stats
        _pStats.Init_AttributeListing();
        // The sum counts each value as at least 1, matching the per-attribute clamp in the next
        // loop.
        int _attributeValues = 0;
        bool _hasBeenReset = false;
        for (int i = 0; i < _message._statsProfile._attributes.Length; i++)
        {
            _attributeValues += Mathf.Max(1, _message._statsProfile._attributes[i]._attributeValue);
        }
        for (int n = 0; n < _message._statsProfile._attributes.Length; n++)
        {
            int _sentAttributeValue = _message._statsProfile._attributes[n]._attributeValue;
            if (_sentAttributeValue < 1) _sentAttributeValue = 1;

            if (_hasBeenReset) _sentAttributeValue = 1;


            // The sum is not changed before the first check, so this fires at n = 0 or not at all.
            // When it fires, the first attribute gets all of statPointsOwned and every later one
            // gets 1. Example: with 10 owned, [5,5,5] sums to 15 > 14 and becomes [10,1,1];
            // [4,4,4] sums to 12 and is kept.
            if (_attributeValues > statPointsOwned + 4 && !_hasBeenReset)
            {
                _sentAttributeValue = statPointsOwned;
                _attributeValues = 0;
                _hasBeenReset = true;
            }
            AttributeStruct _attribute = new()
            {
                _attributeID = _message._statsProfile._attributes[n]._attributeID,
                _attributeName = _message._statsProfile._attributes[n]._attributeName,
                _attributeValue = _sentAttributeValue
            };
            // The attribute ID and name are copied from the message; only the value is checked.
            _pStats._syncAttributes[n] = _attribute;
        }
    }

    [ServerCallback]
    void Assign_PlayerSkill(PlayerCasting _pCast, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;

        // The PlayerStats on the same object receives every skill point reset below.
        PlayerStats _stat = _pCast.GetComponent<PlayerStats>();
        ScriptablePlayerRace _race = GameManager._current.LocateRace(_message._appearanceProfile._setRaceTag);
        ScriptablePlayerBaseClass _class = GameManager._current.LocateClass(_message._statsProfile._classID);


        string _sentClassName = string.Empty;
        if (_class) _sentClassName = _class._className;


        // A race or class that cannot be found is passed on as an empty name; the class tier is
        // taken from the profile as sent.
        _pCast.Target_InitSkillLibrary(_race ? _race._raceName : string.Empty, _sentClassName, _message._statsProfile._classTier);


        List<SkillStruct> _skillsLearned = new();
        // A null skill list gives the client a new skills profile and resets skill points; the
        // bonus and version checks below are then skipped.
        if (_message._skillsProfile._setSkillsProfile != null)
        {
            _skillsLearned.AddRange(_message._skillsProfile._setSkillsProfile);
        }
        else
        {
            _pCast.Target_New_SkillsProfile();
            _stat.Reset_SkillPoints();
            return;
        }


        //bonus check
        for (int n = 0; n < _message._skillsProfile._bonusSkillProfile.Length; n++)
        {
            // Empty bonus entries are ignored; the first one that names an unknown skill, or a
            // skill not allowed as a bonus, resets skill points and ends the method.
            if (string.IsNullOrEmpty(_message._skillsProfile._bonusSkillProfile[n])) continue;
            ScriptableSkill _skill = GameManager._current.LocateSkill(_message._skillsProfile._bonusSkillProfile[n]);
            if (!_skill)
            {
                _stat.Reset_SkillPoints();
                return;
            }

            if (!_skill._allowAsBonusSkill)
            {
                _stat.Reset_SkillPoints();
                return;
            }
        }

        // Reached only when every bonus entry passed; with the flag off, a version mismatch
        // changes nothing here.
        if (_message._version != Application.version && _resetSkillPointsOnNewVersion)
            _stat.Reset_SkillPoints();
    }

    [ServerCallback]
    void Assign_PlayerInventory(PlayerInventory _pInventory, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;

        // Currency is taken as sent, while inventory capacity comes from the server's stat logic
        // rather than the message.
        _pInventory.Network_heldCurrency = _message._currency;
        _pInventory.Network_maxInventoryStruct = GameManager._current._statLogics._maxInventorySlotStruct;
        PlayerEquipment _pEquip = _pInventory.GetComponent<PlayerEquipment>();
        _pEquip.Network_vanitySyncStruct = _message._vanityStruct;
        // Called after the synced currency, capacity and vanity fields are set; no item data from
        // the message is passed to it.
        _pInventory.Target_LoadInventoryProfile();
    }

    [ServerCallback]
    void Assign_PlayerVisual(PlayerVisual _pVisual, PlayerProfileDataMessage _message)
    {
        if (!NetworkServer.active) return;

        PlayerAppearance_Profile _sentAppearance = _message._appearanceProfile;
        ScriptablePlayerRace _race = GameManager._current.LocateRace(_message._appearanceProfile._setRaceTag);

        // An unknown race tag logs an error and returns, leaving this player's appearance and
        // voice pitch unset.
        if (!_race)
        {
            Debug.LogError($"Scriptable Race File not found in Database: {_message._appearanceProfile._setRaceTag}. Is it missing?");
            return;
        }
        PlayerAppearance_Profile _appearance = new();
        // The race checks the sent profile and returns the version used for colours, dyes, body
        // weights, texture and voice pitch in the struct below.
        _appearance = _race.Init_ParamsCheck(_sentAppearance);


        // Part IDs for hair, misc, mouth, ear, eye and tail, and the four hide flags, are copied
        // straight from the sent profile rather than the checked one.
        PlayerAppearanceStruct _visualStruct = new()
        {
            _setRaceTag = _appearance._setRaceTag,
            _textureID = _appearance._setTexture,
            _bodyColorHue = _appearance._setSkinColorProfile._hue,
            _bodyColorBrightness = _appearance._setSkinColorProfile._brightness,
            _bodyColorContrast = _appearance._setSkinColorProfile._contrast,
            _bodyColorSaturation = _appearance._setSkinColorProfile._saturation,

            _hairStyleHue = _appearance._hairColorProfile._hue,
            _hairStyleBrightness = _appearance._hairColorProfile._brightness,
            _hairStyleContrast = _appearance._hairColorProfile._contrast,
            _hairStyleSaturation = _appearance._hairColorProfile._saturation,
            _hairIsBodyColor = _appearance._hairIsBodyColor,

            _miscHue = _appearance._miscColorProfile._hue,
            _miscBrightness = _appearance._miscColorProfile._brightness,
            _miscContrast = _appearance._miscColorProfile._contrast,
            _miscSaturation = _appearance._miscColorProfile._saturation,

            _helmDyeIndex = _appearance._helmDyeIndex,
            _chestDyeIndex = _appearance._chestDyeIndex,
            _capeDyeIndex = _appearance._capeDyeIndex,
            _legsDyeIndex = _appearance._legsDyeIndex,

            _headWidth = _appearance._headWidth,
            _muzzleWeight = _appearance._muzzleWeight,

            _hairStyleID = _sentAppearance._setHairStyle,
            _miscID = _sentAppearance._setMisc,
            _mouthID = _sentAppearance._setMouth,
            _earID = _sentAppearance._setEar,
            _eyeID = _sentAppearance._setEye,
            _voicePitch = _appearance._voicePitch,
            _heightWeight = _appearance._heightWeight,
            _widthWeight = _appearance._widthWeight,
            _torsoWeight = _appearance._torsoWeight,

            _displayBoobs = _appearance._displayBoobs,
            _boobWeight = _appearance._boobWeight,
            _armWeight = _appearance._armWeight,
            _bellyWeight = _appearance._bellyWeight,
            _bottomWeight = _appearance._bottomWeight,

            _tailID = _sentAppearance._setTail,


            _hideHelm = _sentAppearance._hideHelm,
            _hideCape = _sentAppearance._hideCape,
            _hideChest = _sentAppearance._hideChest,
            _hideLeggings = _sentAppearance._hideLeggings

        };
        _pVisual.Network_playerAppearanceStruct = _visualStruct;        

        PlayerSound _pSound = _pVisual.GetComponent<PlayerSound>();
        // The sound component's pitch uses the sent value, while the struct's _voicePitch above
        // uses the race-checked one.
        _pSound.Network_voicePitch = _sentAppearance._voicePitch;

    }
    [ServerCallback]
    void Assign_QuestProgressData(PlayerQuesting _pQuest)
    {
        if (!NetworkServer.active) return;

        // No quest data from the message is passed; loading quest progress is left to this call on
        // the player's questing component.
        _pQuest.Target_LoadQuestProgressProfile();
    }
}
