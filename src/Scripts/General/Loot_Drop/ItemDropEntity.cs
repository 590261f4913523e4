/*
 * Rolls loot and coins on the local client and has GameManager spawn them as local item objects
 * 1.85 units above this object. Interactable_DropItems first rolls items, from the inspector array
 * or a loot table override, then starts a coroutine that spawns coins one per 0.1 seconds. Item
 * rolls walk a shuffled copy of the drops and share per-type counters, so gear excludes consumable
 * and trade items. Each entry point returns early when no client is active, or when the local
 * player is the host and is in a different scene from this object.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemDropEntity : NetworkBehaviour
{
    [Header("Loot Array")]
    public ItemDrop[] _itemDrops = new ItemDrop[1];

    public ScriptableLootTable _lootTableOverride = null;

    public bool _disableDropTimers = false;

    /// <summary>
    /// Scratch list that is cleared and refilled on each Client_DropItems call, so shuffling never
    /// reorders the serialized arrays.
    /// </summary>
    readonly List<ItemDrop> _queriedItemDrops = new List<ItemDrop>();

    [Header("Item Type Limiters")]
    [SerializeField]
    private int _gearItemDropLimit = 1;
    [SerializeField]
    private int _consumableItemDropLimit = 1;
    [SerializeField]
    private int _tradeItemDropLimit = 2;
    /// <summary>
    /// Counters reset at the start of each Client_DropItems call and read across the item types to
    /// enforce the limits and the gear exclusion.
    /// </summary>
    private int _gearItemsDropped = 0;
    private int _consumableItemsDropped = 0;
    private int _tradeItemsDropped = 0;

    [Header("Currency Parameters")]
    public int _currencyDrop = 0;
    [Range(1, 10)]
    public int _currencyRate = 1;
    /// <summary>
    /// Coins still to spawn in the running coroutine, set from the rate at its start and lowered by
    /// one per coin.
    /// </summary>
    private int _currentCoinRate = 0;

    protected override void OnValidate()
    {
        base.OnValidate();

        // With an override, the table's currency amount replaces the inspector value whenever the
        // component is validated.
        if(_lootTableOverride)
        {
            _currencyDrop = _lootTableOverride._currencyAmount;
        }

        // Clamps each entry so its quantity is at least 1 and its chance at least 0.001, and sets
        // the tag to the item name or to a placeholder for empty slots.
        for (int i = 0; i < _itemDrops.Length; i++)
        {
            if (!(_itemDrops[i]._dropQuantity > 0))
            {
                _itemDrops[i]._dropQuantity = 1;
            }

            if (_itemDrops[i]._dropChance <= 0)
            {
                _itemDrops[i]._dropChance = 0.001f;
            }

            if (_itemDrops[i]._item == null)
            {
                _itemDrops[i]._itemTag = "Empty Item Drop Slot";
            }
            else _itemDrops[i]._itemTag = _itemDrops[i]._item._itemName;
        }
    }

    #region Network Methods

    [ClientCallback]
    public void Interactable_DropItems()
    {
        if (!NetworkClient.active)
            return;

        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
            return;

        Client_DropItems(Player._mainPlayer.netIdentity);
        // A percent of 1.0 applies the full random coin bonus, and the rate gives the number of
        // coins.
        Client_DropCurrency(_currencyRate, 1.0f);
    }

    [ClientCallback]
    public void Client_DropCurrency(int _setRate, float _currencyPercent)
    {
        if (!NetworkClient.active)
            return;

        if(!Player._mainPlayer)
        {
            return;
        }

        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
            return;

        if (_currencyDrop <= 0)
            return;

        StartCoroutine(Init_CoinRate(_setRate, _currencyPercent));
    }

    /// <summary>
    /// Cached in Awake, and only its presence is read: a chest waits 0.4 seconds before its coins
    /// start.
    /// </summary>
    private ItemDropEntity_Chest _itemDropEntity_chest = null;

    #endregion

    void Awake()
    {
        _itemDropEntity_chest = GetComponent<ItemDropEntity_Chest>();
    }

    #region Corutine

    [ClientCallback]
    IEnumerator Init_CoinRate(int _rate, float _currencyPercent)
    {
        if (!NetworkClient.active)
            yield break;

        GameManager _gameManager = GameManager._current;
        NetworkIdentity _netIdentity = Player._mainPlayer.netIdentity;
        Vector3 _originPos = new Vector3(transform.position.x, transform.position.y + 1.85f, transform.position.z);
        _currentCoinRate = _rate;

        if (_itemDropEntity_chest)
        {
            yield return new WaitForSeconds(0.4f);
        }

        while (_currentCoinRate > 0)
        {
            // Multiplication binds first, so only the random bonus is scaled, and the cast
            // truncates. For example, a drop of 5 with a roll of 3 and a percent of 0.5 gives 5 +
            // 1.5 = 6.5, which becomes 6.
            int _currencyValue = (int)(_currencyDrop + Random.Range(0, 4) * _currencyPercent);
            if (_currencyValue <= 0)
            {
                _currencyValue = 1;
            }

            ItemData _currencyItem = new ItemData();

            float _distancCheck = Vector3.Distance(Player._mainPlayer.transform.position, transform.position);
            // Once the player is 75 or more units away, the identity is cleared for this coin and
            // every later coin of the run, because nothing restores it.
            if (_distancCheck >= 75)
            {
                _netIdentity = null;
            }

            if (_netIdentity)
            {
                _gameManager.Client_SpawnLocalItemObject(_currencyItem, _netIdentity, _originPos, _currencyValue, Player._mainPlayer.transform, _disableDropTimers);
            }
            else
            {
                _gameManager.Client_SpawnLocalItemObject(_currencyItem, null, _originPos, _currencyValue, Player._mainPlayer.transform, _disableDropTimers);
            }

            _currentCoinRate -= 1;

            _currencyItem = null;

            yield return new WaitForSeconds(0.1f);
        }
    }

    #endregion

    [ClientCallback]
    public void Client_DropItems(NetworkIdentity _netIDTag)
    {
        if (!NetworkClient.active)
            return;

        if (!GameManager._current)
        {
            return;
        }

        if (!Player._mainPlayer)
        {
            return;
        }

        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
            return;

        // An override replaces the inspector array entirely rather than merging with it.
        ItemDrop[] _currentItemDrops = _itemDrops;
        if(_lootTableOverride)
        {
            _currentItemDrops = _lootTableOverride._itemDrops;
        }

        _queriedItemDrops.Clear();
        _queriedItemDrops.AddRange(_currentItemDrops);

        // Shuffling varies which entries reach the type limits first. Otherwise, earlier entries
        // would always win.
        GameManager._current.Shuffle_List(_queriedItemDrops);

        GameManager _gameManager = GameManager._current;
        Vector3 _originPos = new Vector3(transform.position.x, transform.position.y + 1.85f, transform.position.z);

        _gearItemsDropped = 0;
        _consumableItemsDropped = 0;
        _tradeItemsDropped = 0;

        for (int i = 0; i < _queriedItemDrops.Count; i++)
        {
            // An entry passes when the roll is at or below its chance, so a chance of 0.25 passes
            // about a quarter of the time.
            float _itemDropChance = Random.Range(0.0f, 1.0f);

            if (_itemDropChance > _queriedItemDrops[i]._dropChance)
                continue;

            if (_queriedItemDrops[i]._item == null)
                continue;

            ItemData _itemDataToDrop = new ItemData();
            _itemDataToDrop._itemName = _queriedItemDrops[i]._item._itemName;

            // A continue inside this switch skips to the next loot entry, so a refused item is
            // never spawned. Item types with no case here spawn with default fields and count
            // against no limit.
            switch (_queriedItemDrops[i]._item._itemType)
            {
                case ItemType.GEAR:

                    // Gear drops only while under its limit and before any consumable or trade
                    // item has dropped. Those two types in turn are refused once gear has dropped,
                    // so the first type to drop in the shuffled order decides the rest.
                    if (!(_gearItemsDropped < _gearItemDropLimit))
                        continue;

                    if (_consumableItemsDropped > 0)
                        continue;

                    if (_tradeItemsDropped > 0)
                        continue;

                    // The cast throws if an item marked GEAR is not a ScriptableEquipment.
                    ScriptableEquipment _equipment = (ScriptableEquipment)_queriedItemDrops[i]._item;

                    _itemDataToDrop._modifierIndex = -1;
                    _itemDataToDrop._quantity = 1;

                    if (_equipment._equipModifierSlots != null)
                    {
                        // Each modifier slot rolls on its own, and the last slot that passes wins.
                        // If slots 0 and 2 pass, the index is 2, and it stays -1 when none pass.
                        for (int j = 0; j < _equipment._equipModifierSlots.Length; j++)
                        {
                            float _getDropChance = Random.Range(0.0f, 1.0f);

                            if (_getDropChance <= _equipment._equipModifierSlots[j]._modifierChance)
                            {
                                _itemDataToDrop._modifierIndex = j;
                            }
                            else continue;
                        }
                    }

                    _gearItemsDropped += 1;
                   break;

                case ItemType.CONSUMABLE:

                    if (!(_consumableItemsDropped < _consumableItemDropLimit))
                        continue;

                    if (_gearItemsDropped > 0)
                        continue;

                    _itemDataToDrop._maxQuantity = _queriedItemDrops[i]._item._maxStackAmount;
                    // The integer Random.Range excludes its upper bound, so the +1 makes the range
                    // inclusive: a drop quantity of 3 yields 1 to 3.
                    _itemDataToDrop._quantity = Random.Range(1, _queriedItemDrops[i]._dropQuantity + 1);

                    _consumableItemsDropped += 1;
                    break;

                case ItemType.TRADE:

                    if (!(_tradeItemsDropped < _tradeItemDropLimit))
                        continue;

                    if (_gearItemsDropped > 0)
                        continue;

                    _itemDataToDrop._maxQuantity = _queriedItemDrops[i]._item._maxStackAmount;
                    _itemDataToDrop._quantity = Random.Range(1, _queriedItemDrops[i]._dropQuantity + 1);

                    _tradeItemsDropped += 1;
                    break;
            }

            // Item spawns pass 0 as the currency amount, and a missing identity spawns the item
            // with no owner.
            if (_netIDTag)
            {
                _gameManager.Client_SpawnLocalItemObject(_itemDataToDrop, _netIDTag, _originPos, 0, Player._mainPlayer.transform, _disableDropTimers);
            }
            else
            {
                _gameManager.Client_SpawnLocalItemObject(_itemDataToDrop, null, _originPos, 0, Player._mainPlayer.transform, _disableDropTimers);
            }
        }
    }
}
