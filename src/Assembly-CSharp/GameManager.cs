/*
 * Acts as a persistent singleton that, once started, indexes the scriptable definition assets
 * loaded from Resources into name-keyed dictionaries and answers lookups by name, returning null
 * for unknown names. It also spawns dropped items, either as networked objects on the server or as
 * pooled local objects on a client, and pooled floating numbers that follow an entity. Lookups
 * find nothing until Start has run Cache_ScriptableAssets, so callers during Awake see empty
 * caches. A camera-relative vector helper and a list shuffle complete it.
 */
using System;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using TMPro;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// A fixed negative value for use as gravity along Y; it has no setter.
    /// </summary>
    public static float GlobalGravity { get; } = -25.81f;
    /// <summary>
    /// Each cache maps one name field of an asset to the asset, and only Cache_ScriptableAssets
    /// fills them.
    /// </summary>
    private readonly Dictionary<string, ScriptableItem> _cachedScriptableItems = new();
    private readonly Dictionary<string, ScriptableCreep> _cachedScriptableCreeps = new();
    private readonly Dictionary<string, ScriptableQuest> _cachedScriptableQuests = new();
    private readonly Dictionary<string, ScriptablePlayerRace> _cachedScriptableRaces = new();
    private readonly Dictionary<string, ScriptableCondition> _cachedScriptableConditions = new();
    private readonly Dictionary<string, ScriptableStatModifier> _cachedScriptableStatModifiers = new();
    private readonly Dictionary<string, ScriptableCombatElement> _cachedScriptableCombatElements = new();
    private readonly Dictionary<string, ScriptablePlayerBaseClass> _cachedScriptablePlayerClasses = new();
    private readonly Dictionary<string, ScriptableSkill> _cachedScriptableSkills = new();
    /// <summary>
    /// Its sign is flipped before every floating text spawn, so consecutive texts get opposite
    /// _dirNum values (-1, 1, -1, ...).
    /// </summary>
    private int _floatTextDirNum = 1;

    /// <summary>
    /// Set by the first Awake; any later copy destroys itself.
    /// </summary>
    public static GameManager _current;
    public StatLogics _statLogics;
    public MapInstance _loadedHubScene;
    [Space]
    public LatencyBuffers[] _latencyBuffers;

    /// <summary>
    /// Runs in the editor when inspector values change and rewrites each buffer's tag from its
    /// threshold, so a threshold of (0, 80) gives "PING: 0, 80".
    /// </summary>
    void OnValidate()
    {
        for (int i = 0; i < _latencyBuffers.Length; i++)
        {
            _latencyBuffers[i]._latencyBufferTag = "PING: " + _latencyBuffers[i]._latencyThreshold.x + ", " + _latencyBuffers[i]._latencyThreshold.y;
        }
    }

    /// <summary>
    /// The first instance survives scene loads and becomes _current. Any later instance destroys
    /// its whole GameObject, so a copy of this manager in a reloaded scene never replaces the one
    /// already running.
    /// </summary>
    void Awake()
    {
        if (_current == null)
        {
            DontDestroyOnLoad(this);
            _current = this;
            return;
        }
        Destroy(base.gameObject);

    }

    void Start()
    {
        // The caches are filled here rather than in Awake, so any Locate call made before this
        // Start returns null.
        Cache_ScriptableAssets();
    }

    /// <summary>
    /// Clears and then refills all nine caches, so calling it again rebuilds them from scratch.
    /// Dictionary.Add throws on a duplicate or null key, which stops the filling of that cache and
    /// of every cache after it; names must therefore be unique within each asset type.
    /// </summary>
    void Cache_ScriptableAssets()
    {

        _cachedScriptableCreeps.Clear();
        _cachedScriptableItems.Clear();
        _cachedScriptableQuests.Clear();
        _cachedScriptableConditions.Clear();
        _cachedScriptableStatModifiers.Clear();
        _cachedScriptableRaces.Clear();
        _cachedScriptableCombatElements.Clear();
        _cachedScriptablePlayerClasses.Clear();
        _cachedScriptableSkills.Clear();

        ScriptableItem[] Items = Resources.LoadAll<ScriptableItem>("_ITEM/");
        ScriptableCreep[] Creeps = Resources.LoadAll<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/");
        // An empty path searches the whole Resources folder, so quests, modifiers and conditions
        // are found wherever they are placed.
        ScriptableQuest[] Quests = Resources.LoadAll<ScriptableQuest>("");
        ScriptableStatModifier[] Modifiers = Resources.LoadAll<ScriptableStatModifier>("");
        ScriptableCondition[] Conditions = Resources.LoadAll<ScriptableCondition>("");
        ScriptablePlayerRace[] PlayerRaces = Resources.LoadAll<ScriptablePlayerRace>("_RACE/");
        ScriptableCombatElement[] CombatElements = Resources.LoadAll<ScriptableCombatElement>("_COMBATELEMENT/");
        ScriptablePlayerBaseClass[] PlayerClasses = Resources.LoadAll<ScriptablePlayerBaseClass>("_CLASS/");
        ScriptableSkill[] PlayerSkills = Resources.LoadAll<ScriptableSkill>("_SKILL/");

        for (int i = 0; i < Items.Length; i++)
        {
            _cachedScriptableItems.Add(Items[i]._itemName, Items[i]);
        }

        for (int i = 0; i < Creeps.Length; i++)
        {
            _cachedScriptableCreeps.Add(Creeps[i]._creepName, Creeps[i]);
        }

        for (int i = 0; i < Quests.Length; i++)
        {
            _cachedScriptableQuests.Add(Quests[i]._questName, Quests[i]);
        }

        for (int i = 0; i < Conditions.Length; i++)
        {
            // Conditions are keyed by name plus rank, so one name can exist at several ranks; a
            // condition named X at rank 2 is stored under "X_2".
            _cachedScriptableConditions.Add(Conditions[i]._conditionName + "_" + Conditions[i]._conditionRank, Conditions[i]);
        }

        for (int i = 0; i < Modifiers.Length; i++)
        {
            _cachedScriptableStatModifiers.Add(Modifiers[i]._modifierTag, Modifiers[i]);
        }

        for (int i = 0; i < PlayerRaces.Length; i++)
        {
            _cachedScriptableRaces.Add(PlayerRaces[i]._raceName, PlayerRaces[i]);
        }

        for (int i = 0; i < CombatElements.Length; i++)
        {
            _cachedScriptableCombatElements.Add(CombatElements[i]._elementName, CombatElements[i]);
        }

        for (int i = 0; i < PlayerClasses.Length; i++)
        {
            _cachedScriptablePlayerClasses.Add(PlayerClasses[i]._className, PlayerClasses[i]);
        }

        for (int i = 0; i < PlayerSkills.Length; i++)
        {
            _cachedScriptableSkills.Add(PlayerSkills[i]._skillName, PlayerSkills[i]);
        }
    }

    /// <summary>
    /// A destroyed MapInstance still compares false through Unity's overloaded equality, and
    /// assigning null turns that into a real null reference.
    /// </summary>
    void Update()
    {
        if (!_loadedHubScene)
        {
            _loadedHubScene = null;
        }

    }

    /// <summary>
    /// LookRotation aims local Z at -localUp with local Y toward the camera's forward, and the -90
    /// degree turn about X then swings Z onto the camera's forward projected onto the plane
    /// perpendicular to localUp, and Y onto localUp. So input (0, 0, 1) comes out pointing where
    /// the camera looks, flattened onto that plane, while (0, 1, 0) comes out as localUp; the
    /// length of the input is kept.
    /// </summary>
    public Vector3 CameraRelativeFlatten(Vector3 input, Vector3 localUp)
    {
        Transform cam = CameraFunction._current._mainCamera.transform;
        Quaternion new_camUpRot = Quaternion.LookRotation(-localUp, cam.forward.normalized) * Quaternion.Euler(Vector3.right * -90f);
        return (new_camUpRot * input);
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle: each position i swaps with a random index from i to the end,
    /// because Random.Range's int upper bound is exclusive. For three items, i = 0 picks from 0..2
    /// and i = 1 picks from 1..2; lists of zero or one item are left unchanged.
    /// </summary>
    public void Shuffle_List<T>(List<T> inputList)
    {
        for (int i = 0; i < inputList.Count - 1; i++)
        {
            T temp = inputList[i];
            int randomIndex = UnityEngine.Random.Range(i, inputList.Count);
            inputList[i] = inputList[randomIndex];
            inputList[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Every Locate method below follows this pattern: it returns the cached asset for an exact,
    /// case-sensitive name, or null when the name is absent. A null name makes ContainsKey throw.
    /// </summary>
    public ScriptableItem LocateItem(string _requestedItemName)
    {

        if (!_cachedScriptableItems.ContainsKey(_requestedItemName))
        {
            return null;
        }
        return _cachedScriptableItems[_requestedItemName];
    }

    /// <summary>
    /// Server only: it instantiates the networked item prefab at _position, spawns it, sets its
    /// synced currency and item data, records it in the dropping player's inventory when there is
    /// one, and moves it into _scene. Without an active server, the explicit check below returns
    /// before anything is created.
    /// </summary>
    [ServerCallback]
    public void Server_SpawnNetItemObject(GameObject _parentObject, ItemData _itemData, NetworkIdentity _taggedID, Vector3 _position, int _currencyAmount, Scene _scene)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        GameObject is_itemObject = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._networkItemObject);
        is_itemObject.transform.position = _position;
        ItemObject itemObj = is_itemObject.GetComponent<ItemObject>();
        Net_ItemObject net_itemObj = is_itemObject.GetComponent<Net_ItemObject>();

        if (_taggedID != null)
        {
            net_itemObj.Network_taggedID = _taggedID;
        }

        NetworkServer.Spawn(is_itemObject);
        net_itemObj.Network_currencyDropAmount = _currencyAmount;
        net_itemObj.Network_syncItemData = _itemData;

        // Only a parent that carries a PlayerInventory gets the item added to its
        // _droppedItemObjects list; a null, destroyed or other parent skips this step.
        if (_parentObject && _parentObject.GetComponent<PlayerInventory>())
        {
            PlayerInventory inventory = _parentObject.GetComponent<PlayerInventory>();
            inventory._droppedItemObjects.Add(itemObj);
        }

        // Instantiate puts the object in the active scene. This call moves it into the caller's
        // scene, which requires the object to be at the root, as it is here.
        SceneManager.MoveGameObjectToScene(is_itemObject, _scene);
    }

    /// <summary>
    /// The client-side counterpart takes a pooled local item object instead of a networked one. A
    /// positive _currencyAmount makes it a currency drop and the item data is never applied. A zero
    /// or negative amount keeps the currency at 0 and applies _itemData instead.
    /// </summary>
    public void Client_SpawnLocalItemObject(ItemData _itemData, NetworkIdentity _taggedID, Vector3 _position, int _currencyAmount, Transform _parentTransform, bool _disableDestroyTimer)
    {
        GameObject ls_itemObject = PoolManager._current.GenerateObject(AtlyssNetworkManager._current._networkObjectLibrary._localItemObject, "");
        ls_itemObject.transform.position = _position;
        ItemObject itemObject = ls_itemObject.GetComponent<ItemObject>();

        itemObject._local_taggedID = _taggedID;
        itemObject._currencyDropAmount = 0;
        if (_currencyAmount > 0)
        {
            itemObject._currencyDropAmount = _currencyAmount;
        }
        else
        {
            itemObject.Client_SetLocalItemData(_itemData);
        }
        // Parenting and then unparenting leaves the object at the root, but in the parent's scene
        // and with its world position kept. A null parent leaves it where it is.
        ls_itemObject.transform.SetParent(_parentTransform);
        ls_itemObject.transform.SetParent(null);
        itemObject._dontDestroyOnTimer = _disableDestroyTimer;
    }

    public ScriptableCreep LocateCreep(string _requestedCreepName)
    {

        if (!_cachedScriptableCreeps.ContainsKey(_requestedCreepName))
        {
            return null;
        }
        return _cachedScriptableCreeps[_requestedCreepName];
    }

    /// <summary>
    /// Expects the combined "name_rank" key built during caching, not the bare condition name.
    /// </summary>
    public ScriptableCondition LocateCondition(string _requestedConditionName)
    {

        if (!_cachedScriptableConditions.ContainsKey(_requestedConditionName))
        {
            return null;
        }
        return _cachedScriptableConditions[_requestedConditionName];
    }

    public ScriptableStatModifier LocateStatModifier(string _requestedStatModifierName)
    {

        if (!_cachedScriptableStatModifiers.ContainsKey(_requestedStatModifierName))
        {
            return null;
        }
        return _cachedScriptableStatModifiers[_requestedStatModifierName];
    }

    public ScriptablePlayerRace LocateRace(string _requestedRaceName)
    {

        if (!_cachedScriptableRaces.ContainsKey(_requestedRaceName))
        {
            return null;
        }
        return _cachedScriptableRaces[_requestedRaceName];
    }

    public ScriptableCombatElement LocateCombatElement(string _requestedCombatElement)
    {

        if (!_cachedScriptableCombatElements.ContainsKey(_requestedCombatElement))
        {
            return null;
        }
        return _cachedScriptableCombatElements[_requestedCombatElement];
    }

    public ScriptablePlayerBaseClass LocateClass(string _requestedClassName)
    {

        if (!_cachedScriptablePlayerClasses.ContainsKey(_requestedClassName))
        {
            return null;
        }
        return _cachedScriptablePlayerClasses[_requestedClassName];
    }

    public ScriptableSkill LocateSkill(string _requestedSkillName)
    {

        if (!_cachedScriptableSkills.ContainsKey(_requestedSkillName))
        {
            return null;
        }
        return _cachedScriptableSkills[_requestedSkillName];
    }


    public ScriptableQuest LocateQuest(string _requestedQuestName)
    {

        if (!_cachedScriptableQuests.ContainsKey(_requestedQuestName))
        {
            return null;
        }
        return _cachedScriptableQuests[_requestedQuestName];
    }

    /// <summary>
    /// Returns null without spawning when _netID is null. Otherwise it takes a pooled
    /// "damageNumber" object, places it near the entity, has it follow the entity's transform, and
    /// sets its value, speed, font size and color gradient. The integer value of the gradient enum
    /// indexes _floatGradients, so it must fall within that array.
    /// </summary>
    public FloatingValue Spawn_FloatingText(int _value, NetworkIdentity _netID, FloatTextColor _gradientIndex, float _scale, float _speed)
    {
        if (_netID == null)
        {
            return null;
        }

        _floatTextDirNum *= -1;

        GameObject is_floatTextObject = PoolManager._current.GenerateObject(null, "damageNumber");
        FloatingValue floatText_component = is_floatTextObject.GetComponent<FloatingValue>();
        TextMeshPro textPro_component = is_floatTextObject.GetComponentInChildren<TextMeshPro>();
        // Vector3.one times a single random value shifts the text equally on all three axes, by
        // -1.75 to 1.75 each, and 1.25 is then added upward; a roll of 1 gives an offset of (1,
        // 2.25, 1).
        is_floatTextObject.transform.position = _netID.gameObject.transform.position + (UnityEngine.Vector3.one * UnityEngine.Random.Range(-1.75f, 1.75f)) + (UnityEngine.Vector3.up * 1.25f);

        // For a creep, the random placement is replaced outright by a point straight above it, at
        // the height of the creep's targeter offset.
        if (_netID.gameObject.GetComponent<Creep>())
        {
            Creep creep_ = _netID.gameObject.GetComponent<Creep>();
            ScriptableCreep script_creep = creep_._scriptCreep;
            is_floatTextObject.transform.position = _netID.gameObject.transform.position + (script_creep._generalCreepVisual._targeterOffset * UnityEngine.Vector3.up);
        }
        floatText_component._setFollowObject = _netID.gameObject.transform;
        floatText_component._dirNum = _floatTextDirNum;
        floatText_component._floatTextSpeed = _speed;
        Vector3 dir = UnityEngine.Random.insideUnitSphere;
        dir.y = 0;

        floatText_component._value = _value;

        textPro_component.fontSize = _scale;
        textPro_component.colorGradientPreset = floatText_component._floatGradients[(int)_gradientIndex];
        return is_floatTextObject.GetComponent<FloatingValue>();
    }
}
