// The start's engine part: the prefabs the game instantiates, built from the game's own components.
using System;
using Mirror;
using UnityEngine;

public static partial class GameScene
{
    static NetworkObjectLibrary Build_NetworkPrefabs()
    {
        GameObject _netItem = Prefab("_netItemObject", typeof(NetworkIdentity), typeof(NetworkTransformUnreliable), typeof(ItemObject), typeof(Net_ItemObject), typeof(ItemObjectVisual), typeof(MeshFilter), typeof(MeshRenderer));
        GameObject _localItem = Prefab("_localItemObject", typeof(ItemObject), typeof(ItemObjectVisual), typeof(MeshFilter), typeof(MeshRenderer));
        foreach (GameObject _item in new[] { _netItem, _localItem }) // picked up through its own trigger on the Interactable layer
        {
            _item.layer = LayerMask.NameToLayer("Interactable");
            SphereCollider _trigger = _item.AddComponent<SphereCollider>();
            _trigger.isTrigger = true;
            _item.GetComponent<ItemObject>()._interactableCollider = _trigger;
            GameObject _coins = Obj("_currencyMeshVisualContainer", _item); // the coin pile: one mesh per amount step
            Set(_item.GetComponent<ItemObjectVisual>(), "_currencyMeshVisualContainer", _coins);
            Set(_item.GetComponent<ItemObjectVisual>(), "_currencyMeshes", Array.ConvertAll(new int[4], i => Obj("_currencyMesh", _coins, typeof(MeshFilter), typeof(MeshRenderer))));
            GameObject _gear = Obj("_equipMeshVisualContainer", _item); // the gear's display: helm, weapon and shield meshes with their filters
            Set(_item.GetComponent<ItemObjectVisual>(), "_equipMeshVisualContainer", _gear);
            Set(_item.GetComponent<ItemObjectVisual>(), "_helmEquipMeshContainer", Obj("_helmEquipMeshContainer", _gear, typeof(MeshFilter), typeof(MeshRenderer)));
            foreach (string _mesh in new[] { "_shieldMeshObject", "_weaponMeshObject", "_doubleWeaponMeshObject" })
                Set(_item.GetComponent<ItemObjectVisual>(), _mesh, Get<MeshRenderer>(Obj(_mesh, _gear, typeof(MeshFilter), typeof(MeshRenderer))));
            Wire(new[] { _item }, typeof(NameTagElement));
        }
        GameObject _creep = Build_CreepPrefab();
        GameObject _party = Prefab("_partyObject", typeof(NetworkIdentity), typeof(PartyObjectBehavior));
        GameObject _info = Prefab("_serverInfoObject", typeof(NetworkIdentity), typeof(ServerInfoObject));
        foreach (GameObject _p in new[] { _netItem, _localItem, _party, _info }) StandIn.MakePrefab(_p);
        return new NetworkObjectLibrary { _networkItemObject = _netItem, _localItemObject = _localItem, _creepObject = _creep, _partyObject = _party, _serverInfoObject = _info };
    }

    /// <summary>The creep base: its data model (ScriptableCreep._creepObject) is instantiated under it; awareness, sight and push parts as children.</summary>
    static GameObject Build_CreepPrefab()
    {
        GameObject _creep = Prefab("_creepObject", typeof(NetworkIdentity), typeof(NetworkTransformUnreliable), typeof(Rigidbody), typeof(StatusEntity), typeof(StatusEntityGUI),
            typeof(Creep), typeof(RaycastPathFinder), typeof(WanderBehavior), typeof(ItemDropEntity), typeof(RenderModify));
        Creep _base = _creep.GetComponent<Creep>();
        _base._creepPushCollider = Get<CapsuleCollider>(Obj("_pushCollider", _creep, typeof(CapsuleCollider), typeof(CreepPushCollision)));
        _base._creepRigidbodyCollider = Get<CapsuleCollider>(Obj("_rigidbodyCollider", _creep, typeof(CapsuleCollider)));
        Obj("_creepAwareness", _creep, typeof(SphereCollider), typeof(CreepAwareness)).GetComponent<SphereCollider>().isTrigger = true;
        Obj("_creepLineOfSight", _creep, typeof(CapsuleCollider), typeof(CreepLineOfSight)).GetComponent<CapsuleCollider>().isTrigger = true;
        foreach (string _effect in new[] { "_bloodEffect", "_gibEffect" }) // each with its sub-emitter
        {
            ParticleSystem _particles = Get<ParticleSystem>(Obj(_effect, _creep, typeof(ParticleSystem)));
            _particles.subEmitters.AddSubEmitter(Get<ParticleSystem>(Obj(_effect + "_sub", _particles.gameObject, typeof(ParticleSystem))), 0, 0);
            Set(_base, _effect, _particles);
        }
        Obj("_gibSound", _creep.transform.Find("_gibEffect").gameObject, typeof(AudioSource)); // what Client_CreepGiblets plays
        Wire(new[] { _creep }, typeof(NameTagElement));
        Obj("_shadow", Obj("_shadowProjectionObject", _creep), typeof(MeshRenderer));
        Set(_base, "_shadowProjectionObject", _creep.transform.Find("_shadowProjectionObject").gameObject);
        Fill_CreepPhysics(_creep);
        StandIn.MakePrefab(_creep);
        _base._creepObject = null; // the model comes from the data on spawn
        return _creep;
    }

    /// <summary>A list-entry prefab with its components, set into the field that the manager instantiates.</summary>
    static void Entry(Component _owner, string _field, params Type[] _components)
    {
        Type[] _all = new Type[_components.Length + 1];
        _all[0] = typeof(RectTransform);
        _components.CopyTo(_all, 1);
        GameObject _entry = Prefab(_owner.GetType().Name + _field, _all);
        if (_entry.GetComponent<UnityEngine.UI.Button>()) Obj("_label", _entry, typeof(RectTransform), typeof(UnityEngine.UI.Text)); // a button's label is its child text
        StandIn.MakePrefab(_entry);
        Set(_owner, _field, _entry);
    }

    /// <summary>The Steam lobby list's entry: name and player-count texts, the tag icon with a sprite per lobby tag, the join button and its label.</summary>
    static GameObject Build_LobbyDataEntry()
    {
        GameObject _entry = Prefab("_lobbyDataEntry", typeof(RectTransform), typeof(LobbyDataEntry));
        LobbyDataEntry _data = _entry.GetComponent<LobbyDataEntry>();
        _data._lobbyNameText = Get<UnityEngine.UI.Text>(Obj("_lobbyNameText", _entry, typeof(RectTransform), typeof(UnityEngine.UI.Text)));
        _data._lobbyPlayerCountText = Get<UnityEngine.UI.Text>(Obj("_lobbyPlayerCountText", _entry, typeof(RectTransform), typeof(UnityEngine.UI.Text)));
        _data._lobbyTagIcon = Get<UnityEngine.UI.Image>(Obj("_lobbyTagIcon", _entry, typeof(RectTransform), typeof(UnityEngine.UI.Image)));
        _data._lobbyTagSprites = Array.ConvertAll(Enum.GetNames(typeof(AtlyssSteamLobbyTag)), _tag => new Sprite { name = _tag });
        _data._joinLobbyButton = Get<UnityEngine.UI.Button>(Obj("_joinLobbyButton", _entry, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button)));
        Obj("_label", _data._joinLobbyButton.gameObject, typeof(RectTransform), typeof(UnityEngine.UI.Text));
        StandIn.MakePrefab(_entry);
        return _entry;
    }

    static GameObject Build_FloatingText()
    {
        GameObject _text = Prefab("_floatingText", typeof(FloatingValue));
        GameObject _container = Obj("_numberContainer", _text, typeof(LerpScale)); // the number's container, scaled in and out
        Obj("_text", _container, typeof(TMPro.TextMeshPro));
        Set(_text.GetComponent<FloatingValue>(), "_setNumberContainer", _container.transform);
        _text.GetComponent<FloatingValue>()._floatGradients = Array.ConvertAll(Enum.GetNames(typeof(FloatTextColor)), _n => ScriptableObject.CreateInstance<TMPro.TMP_ColorGradient>()); // one per text colour
        StandIn.MakePrefab(_text);
        return _text;
    }

    /// <summary>The prefabs that the data names (race models, creep models, skill objects), registered as resources.</summary>
    static void Register_DataPrefabs()
    {
        GameObject _hitEffect = Prefab("_hitEffect_normal", typeof(ParticleSystem), typeof(AudioSource)); // a combat element's hit effect, with its sound (before any data that loads the element)
        StandIn.MakePrefab(_hitEffect);
        StandIn.RegisterResource("_PREFAB/_hitEffect_normal", _hitEffect);

        GameObject _strike = Prefab("_skillObject_strike", typeof(SkillObject)); // first: the races below load their skills, which name it
        Get<SkillObject>(_strike)._destroyTime = 0.5f; // the swing's hit lasts a moment
        BoxCollider _swing = Get<BoxCollider>(Obj("_hitbox", _strike, typeof(BoxCollider), typeof(CombatCollider))); // the swing: in front of the caster, reaching a creep beside them
        _swing.isTrigger = true;
        _swing.center = new Vector3(0f, 2f, 3f);
        _swing.size = new Vector3(6f, 4f, 6f);
        StandIn.MakePrefab(_strike);
        StandIn.RegisterResource("_SKILL/_skillObject_strike", _strike);
        foreach (string _race in new[] { "_raceModel_imp", "_raceModel_poon" })
        {
            GameObject _model = Prefab(_race, typeof(PlayerRaceModel), typeof(RaceModelEquipDisplay), typeof(RenderModify));
            Obj("_armature", _model, typeof(Animator), typeof(PlayerModelAnimManager));
            _model.GetComponent<PlayerRaceModel>()._bellyDynamicBone = new DynamicBone[1]; // the belly's one bone, filled below
            foreach (string _container in new[] { "_earDisplayContainer", "_tailDisplayContainer", "_miscDisplayContainer" })
            {
                GameObject _parts = Obj(_container, _model);
                Obj(_container + "_0", _parts, typeof(SkinnedMeshRenderer));
                Set(_model.GetComponent<PlayerRaceModel>(), _container, _parts.transform);
            }
            RaceModelEquipDisplay _equip = _model.GetComponent<RaceModelEquipDisplay>(); // the weapon renders: on the back (one per ScriptableWeaponType._backWeaponIndex) and in each hand, each with its glow
            _equip._backWeaponRenderContainer = Obj("_backWeaponRenderContainer", _model).transform;
            _equip._backWeaponRenders = new MeshRenderer[4];
            _equip._backWeaponGlowRenders = new MeshRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                _equip._backWeaponRenders[i] = Get<MeshRenderer>(Obj("_backWeapon_" + i, _equip._backWeaponRenderContainer.gameObject, typeof(MeshRenderer), typeof(MeshFilter)));
                _equip._backWeaponGlowRenders[i] = Get<MeshRenderer>(Obj("_backWeaponGlow_" + i, _equip._backWeaponRenders[i].gameObject, typeof(MeshRenderer), typeof(MeshFilter)));
            }
            foreach (string _hand in new[] { "_rightHand", "_leftHand" })
            {
                GameObject _container = Obj(_hand + "WeaponRenderContainer", _model);
                GameObject _render = Obj(_hand + "WeaponRender", _container, typeof(MeshRenderer), typeof(MeshFilter), typeof(MeleeWeaponTrail));
                Set(_equip, _hand + "WeaponRenderContainer", _container.transform);
                Set(_equip, _hand + "WeaponRender", _render.GetComponent<MeshRenderer>());
                Set(_equip, _hand + "GlowRender", Get<MeshRenderer>(Obj(_hand + "GlowRender", _render, typeof(MeshRenderer), typeof(MeshFilter))));
            }
            Fill_Slots(_model);
            foreach (ParticleSystem _charge in _model.GetComponentInChildren<PlayerModelAnimManager>(true)._weaponChargeEffects) // each charge effect with its inner emitter (its first child)
            {
                _charge.gameObject.AddComponent<ParticleSystemRenderer>();
                Obj("_innerCharge", _charge.gameObject, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            }
            PlayerRaceModel _raceModel = _model.GetComponent<PlayerRaceModel>();
            _raceModel._faceMesh = Get<SkinnedMeshRenderer>(Obj("_faceMesh", _model, typeof(SkinnedMeshRenderer)));
            _raceModel._faceMesh.materials = new[] { new Material(), new Material() }; // eyes, mouth
            _model.GetComponent<RaceModelEquipDisplay>()._scriptWeaponType = Resources.Load<ScriptableWeaponType>("_ITEM/_WEAPON/weaponType_sword");
            StandIn.MakePrefab(_model);
            foreach (MeshRenderer _render in _model.GetComponentsInChildren<MeshRenderer>(true)) // weapon and shield meshes: a renderer with its filter
                if (!_render.GetComponent<MeshFilter>()) _render.gameObject.AddComponent<MeshFilter>();
            StandIn.RegisterResource("_PREFAB/" + _race, _model);
        }
        GameObject _creepModel = Prefab("_creepModel_slime", typeof(Animator), typeof(CreepBehavior_StandardCreep));
        BoxCollider _hurtbox = Get<BoxCollider>(Obj("_hurtbox", _creepModel, typeof(BoxCollider))); // what a weapon's hitbox touches: the slime's body
        _hurtbox.center = new Vector3(0f, 2f, 0f);
        _hurtbox.size = new Vector3(5f, 4f, 5f);
        BoxCollider _attack = Get<BoxCollider>(Obj("_attackHitbox", _creepModel, typeof(BoxCollider), typeof(CombatCollider))); // reaching a stopping distance ahead
        _attack.isTrigger = true;
        _attack.center = new Vector3(0f, 1.5f, 6.5f);
        _attack.size = new Vector3(6f, 4f, 13f);
        StandIn.MakePrefab(_creepModel);
        StandIn.RegisterResource("_PREFAB/_creepModel_slime", _creepModel);
        Register_BehaviorPrefabs();

        foreach (string _race in new[] { "imp", "poon" }) // each model knows its race (loaded last: the race's data names the prefabs above)
            Resources.Load<GameObject>("_PREFAB/_raceModel_" + _race).GetComponent<PlayerRaceModel>()._scriptablePlayerRace = Resources.Load<ScriptablePlayerRace>("_RACE/race_" + _race);
    }

    static GameObject Build_PlayerPrefab()
    {
        GameObject _player = Prefab("_player", typeof(NetworkIdentity), typeof(NetworkTransformUnreliable), typeof(CharacterController),
            typeof(Player), typeof(PlayerMove), typeof(PlayerClimbing), typeof(PlayerStats), typeof(PlayerCombat), typeof(PlayerCasting),
            typeof(PlayerInventory), typeof(PlayerEquipment), typeof(PlayerPvp), typeof(PlayerVisual), typeof(PlayerSound), typeof(PlayerTargeting),
            typeof(StatusEntity), typeof(StatusEntityGUI), typeof(ChatBehaviour), typeof(PlayerQuesting), typeof(PlayerInteract), typeof(PlayerLexicon));
        Obj("_water", _player, typeof(PlayerWater));
        Obj("_triggerCollider", _player, typeof(SphereCollider)).layer = LayerMask.NameToLayer("Player_TriggerCollider"); // what world triggers touch
        GameObject _reviveCollider = Obj("_interactCollider", _player, typeof(SphereCollider)); // on while dead: another player's interact finds it to revive
        _reviveCollider.layer = LayerMask.NameToLayer("Interactable");
        _reviveCollider.GetComponent<SphereCollider>().isTrigger = true;
        _player.GetComponent<Player>()._interactColliderObject = _reviveCollider;
        Set(_player.GetComponent<PlayerLexicon>(), "_lexiconIcoObject", Obj("_lexiconIcon", _player, typeof(LerpScale)));
        Set(_player.GetComponent<Player>(), "_minimapIcon", Obj("_minimapIcon", _player, typeof(SpriteRenderer)).transform);
        Wire(new[] { _player }, typeof(CombatCollider), typeof(PlayerCastEffect), typeof(NameTagElement), typeof(RotateObject), typeof(LerpScale));
        foreach (CombatCollider _hitbox in _player.GetComponentsInChildren<CombatCollider>(true)) _hitbox.gameObject.AddComponent<BoxCollider>();
        PlayerCombat _combat = _player.GetComponent<PlayerCombat>(); // each melee hitbox is the box of its damage collider
        _combat._meleeHitBox = _combat._meleeDamageCollider.GetComponent<BoxCollider>();
        _combat._meleeJumpHitBox = _combat._meleeJumpDamageCollider.GetComponent<BoxCollider>();
        _combat._meleeJumpLandHitBox = _combat._meleeJumpLandDamageCollider.GetComponent<BoxCollider>();
        _combat._meleeChargeHitBox = _combat._meleeChargeCollider.GetComponent<BoxCollider>();
        _combat._unarmedScriptableWeaponType = Resources.Load<ScriptableWeaponType>("_ITEM/_WEAPON/weaponType_unarmed");
        _combat._currentScriptableWeaponType = _combat._unarmedScriptableWeaponType; // what the race model reads before the first combat update
        Fill_Slots(_player);
        _player.GetComponent<PlayerMove>()._playerController = _player.GetComponent<CharacterController>(); // the prefab's own controller
        Set(_player.GetComponent<PlayerMove>(), "dashSpeed", 3f); // a dash frame moves three walking steps (the step already holds speed x deltaTime)
        PlayerSound _sound = _player.GetComponent<PlayerSound>(); // blank clips: footsteps and landings per ground material, the general sounds by index
        _sound._footstepSounds = Array.ConvertAll(Enum.GetNames(typeof(GroundMaterial)), _n => new AudioClip());
        _sound._landSounds = Array.ConvertAll(Enum.GetNames(typeof(GroundMaterial)), _n => new AudioClip());
        _sound._generalSounds = Array.ConvertAll(new string[32], _n => new AudioClip());
        _player.GetComponent<PlayerCasting>()._recallSkill = Resources.Load<ScriptableSkill>("_SKILL/skill_recall");
        Set(_player.GetComponent<ChatBehaviour>(), "_scriptableEmoteList", Resources.Load<ScriptableEmoteList>("_GAME/emoteList"));
        Build_ChatChannelSelector(_player);
        Fill_PlayerPhysics(_player);
        StandIn.MakePrefab(_player);
        _player.GetComponent<PlayerVisual>()._raceModelObject = null; // made from the race's data when the player comes alive
        return _player;
    }
}
