using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
public class PlayerInventory : NetworkBehaviour
{
    #region "General Parameters"
    // This is the maximum amount of inventory slots we give the player;
    [SyncVar]
    public MaxInventorySlotStruct _maxInventoryStruct;

    [Header("General Parameters")]
    // These are the current amount of equipments being held
    public int _usedEquipmentSlots = 0;
    public int _usedConsumableItemSlots = 0;
    public int _usedTradeItemSlots = 0;

    #endregion

    #region "Consumable Conditions"
    [Header("Consumable Conditions")]
    private float _consumableUseBuffer = 0f;
    public List<ConsumableBuffer> _consumableBuffers = new List<ConsumableBuffer>();
    #endregion

    #region "Components"
    private Player _player;
    private PlayerEquipment _pEquipment;
    private PlayerQuesting _pQuesting;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;
    private PlayerStats _pStats;
    private StatusEntity _statusEntity;
    private ChatBehaviour _cb;
    #endregion

    #region "Runtime Inventory"
    [Header("Runtime Inventory")]
    // This stores the currency the player currently holds;
    [SyncVar]
    public int _heldCurrency = 0;

    // These track every item to be currently held for the UI script to reference
    public List<ItemData> _heldItems = new List<ItemData>();
    public List<ItemObject> _droppedItemObjects = new List<ItemObject>();
    #endregion
    #region "Local Variables"
    // These are used for visually representing
    private ScriptableItem _findScriptItem;
    #endregion

    #region "Unity Functions"
    private void Awake()
    {
        // Assign Components
        _player = GetComponent<Player>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pQuesting = GetComponent<PlayerQuesting>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pStats = GetComponent<PlayerStats>();
        _statusEntity = GetComponent<StatusEntity>();
        _cb = GetComponent<ChatBehaviour>();
    }

    private void Update()
    {
        // Tick the Consumable Use Buffer
        if (_consumableUseBuffer > 0)
            _consumableUseBuffer -= Time.deltaTime;
        else
            _consumableUseBuffer = 0;

        // Clamp the Held Currency on the Server
        if (isServer && _heldCurrency > GameManager._current._statLogics._maxCurrency)
            Network_heldCurrency = GameManager._current._statLogics._maxCurrency;

        // Tick the Consumable Cooldowns
        for (int i = 0; i < _consumableBuffers.Count; i++)
        {
            if (_consumableBuffers[i]._bufferTimer > 0)
            {
                _consumableBuffers[i]._bufferTimer -= Time.deltaTime;
            }
            else
            {
                _consumableBuffers.RemoveAt(i);
                break;
            }
        }

        Iterate_DroppedItemObjectCache();
    }

    // This keeps the amount of dropped item objects within the limit
    [ServerCallback]
    private void Iterate_DroppedItemObjectCache()
    {
        // Initial Return;
        if (_droppedItemObjects.Count <= 0)
            return;

        // Unspawn the Oldest Dropped Item when the Limit is Reached
        if (_droppedItemObjects.Count >= GameManager._current._statLogics._maxNetDroppedNetItems)
        {
            _droppedItemObjects[0].UnspawnObject();
            _droppedItemObjects.RemoveAt(0);
        }

        // Clear Destroyed Entries
        for (int i = 0; i < _droppedItemObjects.Count; i++)
        {
            if (_droppedItemObjects[i] == null)
                _droppedItemObjects.RemoveAt(i);
        }
    }
    #endregion

        #region "Currency Functions"
    // This command handles adding our held currency from the client calling this command;
    [Command]
    public void Cmd_AddCurrency(int _value)
    {
        // Return if below or equal to zero;
        if (_value <= 0)
        {
            return;
        }

        if (_heldCurrency >= GameManager._current._statLogics._maxCurrency)
        {
            return;
        }

        // Add the Currency
        Add_Currency(_value);
    }

    // This function handles adding our held currency on the server
    [ServerCallback]
    public void Add_Currency(int _value)
    {
        // Return if below or equal to zero;
        if (_value <= 0)
        {
            return;
        }

        if (_heldCurrency >= GameManager._current._statLogics._maxCurrency)
        {
            return;
        }

        // Calculate;
        int _calc = _heldCurrency + _value;
        if (_calc >= GameManager._current._statLogics._maxCurrency)
            _calc = GameManager._current._statLogics._maxCurrency;

        // Set Logic Message
        string _pickUpMsg = string.Format("Picked up {0}. (+{1})",
        GameManager._current._statLogics._currencyName, _value);
        _cb.Target_GameLogicMessage(_pickUpMsg);

        // Set Value
        Network_heldCurrency = _calc;
    }

    // This command handles subtracting our held currency from the client calling this command;
    [Command]
    public void Cmd_SubtractCurrency(int _value)
    {
        // Return if below or equal to zero;
        if (_value <= 0)
        {
            return;
        }

        // Zero Check
        if (_heldCurrency <= 0)
        {
            Network_heldCurrency = 0;
            return;
        }

        // Subtract the Currency
        Subtract_Currency(_value);
    }

    // This function handles subtracting our held currency on the server
    [ServerCallback]
    public void Subtract_Currency(int _value)
    {
        // Return if below or equal to zero;
        if (_value <= 0)
        {
            return;
        }

        // Zero Check
        if (_heldCurrency <= 0)
        {
            Network_heldCurrency = 0;
            return;
        }

        // Calculate;
        int _calc = _heldCurrency - _value;
        if (_calc <= 0)
            _calc = 0;

        // Set Value
        Network_heldCurrency = _calc;
    }

    // This command handles dropping our held currency into a world item object
    [Command]
    public void Cmd_DropCurrency(int _amount)
    {
        // Return if below or equal to zero;
        if (_heldCurrency <= 0)
        {
            return;
        }

        // Refine Amount for Sending Calculation
        if (_amount <= 0)
        {
            return;
        }

        if (_amount > _heldCurrency)
            _amount = _heldCurrency;

        // Subtract Currency for Sending Calculation
        Network_heldCurrency = _heldCurrency - _amount;

        // Spawn
        ItemData _itemData = new ItemData();
        GameManager._current.Server_SpawnNetItemObject(gameObject, _itemData, null,
        transform.position, _amount, gameObject.scene);

        // Temper Message
        string _msg = string.Format("Dropped {0} {1}.", _amount,
        GameManager._current._statLogics._currencyName);
        _cb.Target_GameLogicMessage(_msg);
    }
    #endregion

    #region "Item Purchasing"
    // This is a command used on the server;
    [Command]
    public void Cmd_PurchaseBuybackItem(NetworkIdentity _shopkeepNPC, int _quantity, string _key)
    {
        // First, Locate the NPC Using their network identity;
        // Then, Search the Vendor Inventory (Which will not match for Non-Vendor NPCs);
        // Finally, Return if nothing is found;
        FriendlyNPCBehavior _npcSource = _shopkeepNPC.GetComponent<FriendlyNPCBehavior>();

        ShopkeepItemStruct _buybackEntry = _npcSource._syncBuybackItems[_key];
        Init_PurchaseItem(_shopkeepNPC, _buybackEntry, _quantity, _key);
    }

    // This is the non-server version of the above
    public void Local_PurchaseItem(NetworkIdentity _shopkeepNPC, int _quantity, string _key)
    {
        // First, Locate the NPC Using their network identity;
        // Then, Search the Vendor Inventory (Which will not match for Non-Vendor NPCs);
        // Finally, Return if nothing is found;
        FriendlyNPCBehavior _npcSource = _shopkeepNPC.GetComponent<FriendlyNPCBehavior>();
        Init_PurchaseItem(_shopkeepNPC, _npcSource._vendorItems[_key], _quantity, _key);
    }

    // This is the execution script of the above
    public void Init_PurchaseItem(NetworkIdentity _shopkeepNPC, ShopkeepItemStruct _shopItemStruct, int _quantity, string _key)
    {
        // Initial Conditions
        if (_shopItemStruct._isbuybackItem == true && isServer == false)
            return;

        // First, Locate the NPC Using their network identity;
        // Then, Search the Vendor Inventory (Which will not match for Non-Vendor NPCs);
        // Finally, Return if nothing is found;
        FriendlyNPCBehavior _npcSource = _shopkeepNPC.GetComponent<FriendlyNPCBehavior>();

        if (_shopItemStruct._stockQuantity <= 0 && _shopItemStruct._isInfiniteStock == false)
            return;

        // Adjust Quantity if Stock has Quantity and Infinite Stock is False
        if (_shopItemStruct._stockQuantity < _quantity && _shopItemStruct._isInfiniteStock == false)
            _quantity = _shopItemStruct._stockQuantity;

        // Locate the Item for Pool Access
        ScriptableItem _sItem = GameManager._current.LocateItem(_shopItemStruct._itemName);

        // Calculate Added Cost
        int _addedPurchaseCost = _sItem._vendorCost * _quantity;
        if (_addedPurchaseCost <= 0)
            _addedPurchaseCost = 0;

        // Condition: Not Enough Currency
        if (_heldCurrency < _addedPurchaseCost)
        {
            // If on Server, Log Message
            // Else Log Message through Instantiation
            if (isServer)
            {
                _cb.Target_GameLogicMessage(string.Format("Not enough {0}. (REQ: {1})",
                GameManager._current._statLogics._currencyName, _addedPurchaseCost));
            }
            else
            {
                _cb.Init_GameLogicMessage(string.Format("Not enough {0}. (REQ: {1})",
                GameManager._current._statLogics._currencyName, _addedPurchaseCost));
            }
            return;
        }

        // Else, Subtract the Added Purchase Cost from our held currency
        if (isServer)
            Network_heldCurrency = _heldCurrency - _addedPurchaseCost;
        else
            Cmd_SubtractCurrency(_addedPurchaseCost);

        // Buy Message
        string _buyMessageStr = string.Format("Purchased {0} (x{1}).",
        _sItem._itemName, _quantity);
        if (isServer)
            _cb.Target_GameLogicMessage(_buyMessageStr);
        else
            _cb.Init_GameLogicMessage(_buyMessageStr);

        // Final Check for Subtracting Vendor Array
        int _subtractedStock = _shopItemStruct._stockQuantity - _quantity;
        if (_shopItemStruct._isInfiniteStock == true)
            _subtractedStock = 1;

        // Create new Shopkeep Item Struct
        ShopkeepItemStruct _setStruct = new ShopkeepItemStruct()
        {
            _itemName = _shopItemStruct._itemName,
            _itemData = _shopItemStruct._itemData,

            // Temper
            _equipModifierIndex = _shopItemStruct._equipModifierIndex,
            _isInfiniteStock = _shopItemStruct._isInfiniteStock,
            _stockQuantity = _subtractedStock,
            _isbuybackItem = _shopItemStruct._isbuybackItem,
            _removeAtEmptyStock = _shopItemStruct._removeAtEmptyStock,
        };
        ItemData _itemData = new ItemData()
        {
            _itemName = _shopItemStruct._itemName,
            _quantity = _quantity,
            _maxQuantity = _sItem._maxStackAmount,
            _modifierIndex = _shopItemStruct._equipModifierIndex,
            _isEquipped = false,
            _isAltWeapon = false,
            _slotNumber = 0
        };

        // Add to our inventory
        if (_setStruct._isbuybackItem == true && isServer)
        {
            _npcSource._syncBuybackItems[_key] = _setStruct;
            Target_AddItem(_itemData);
            Rpc_PlayBuyEffect();
        }
        if (_setStruct._isbuybackItem == false)
        {
            _npcSource._vendorItems[_key] = _setStruct;
            Add_Item(_itemData);

            // Init PU SFX
            Cmd_InitBuyEffect();
        }
    }
    #endregion

    #region "Item Selling"
    // This is the command used to sell items;
    // Sends Current Slot Data since we want to take out item data information from given items;
    // This includes modifier ability and name;
    [Command]
    public void Cmd_SellItem(NetworkIdentity _shopkeepNPC, ItemData _itemData, int _quantity)
    {
        // Source NPC
        FriendlyNPCBehavior _npcSource = _shopkeepNPC.GetComponent<FriendlyNPCBehavior>();

        // First, Locate the Item Equipment;
        ScriptableItem _sItem = GameManager._current.LocateItem(_itemData._itemName);
        if (_sItem == null)
            return;

        // Adjust Quantity to the Source Quantity if Quantity is higher;
        if (_quantity > _itemData._quantity)
        _quantity = _itemData._quantity;
        if (_quantity <= 0)
            return;

        // Add locally as a buyback item;
        int _addedStock = _quantity;
        int _storeStock = 0;
        bool _usesInfiniteStock = false;

        // Set Original Name and Modified if Applicable (Gear)
        string _originalName = _sItem._itemName;

        // Undefined Price, Set to 1
        int _setSellPrice = (int)(_sItem._vendorCost * GameManager._current._statLogics._vendorBuybackPercent);
        if (_setSellPrice <= 0)
            _setSellPrice = 1;

        // Sell Effect
        _cb.Target_GameLogicMessage(string.Format("Sold {0} (x{1}).", _sItem._itemName, _quantity));

        // Sync Inventory
        Network_heldCurrency = _heldCurrency + (_setSellPrice * _quantity);

        // Check the Original Name and Modify if needed;
        if (_sItem._itemType == ItemType.GEAR)
        {
            if (_itemData._modifierIndex > -1)
            {
                ScriptableEquipment _sEquip = (ScriptableEquipment)_sItem;
                for (int i = 0; i < _sEquip._equipModifierSlots.Length; i++)
                {
                    if (i == _itemData._modifierIndex)
                    {
                        _originalName = _sEquip._equipModifierSlots[i]._equipModifier._modifierTag + " " + _sEquip._itemName;
                        break;
                    }
                }
            }
        }

        // Now Check for Existing Names
        foreach (KeyValuePair<string, ShopkeepItemStruct> _struct in _npcSource._syncBuybackItems)
        {
            if (_struct.Key == _originalName)
            {
                _usesInfiniteStock = _npcSource._syncBuybackItems[_struct.Key]._isInfiniteStock;
                _storeStock = _npcSource._syncBuybackItems[_struct.Key]._stockQuantity;
                break;
            }
        }

        // Increase the Stock
        _addedStock = _addedStock + _storeStock;

        ShopkeepItemStruct _buybackStruct = new ShopkeepItemStruct()
        {
            _itemName = _itemData._itemName,
            _stockQuantity = _addedStock,
            _equipModifierIndex = _itemData._modifierIndex,
            _isInfiniteStock = _usesInfiniteStock,
            _isbuybackItem = true,
            _itemData = _itemData,
            _removeAtEmptyStock = true
        };

        // Set Struct Data
        if (_npcSource._syncBuybackItems.ContainsKey(_originalName))
        {
            _npcSource._syncBuybackItems[_originalName] = _buybackStruct;
        }
        else
        {
            bool _btnAvailable = _npcSource._buybackItems >= 32;
            if (!_btnAvailable)
            {
                _npcSource._syncBuybackItems.Add(_originalName, _buybackStruct);

                // Init Reset Timer;
                _npcSource.Init_ShopResetTimer();
            }
        }

        // Sell RPC
        Rpc_PlaySellEffect();
    }

    // This is used to establish we want to do a SFX and CMD on the client.
    // Server cannot receive a SYNCLIST change from the sellItem method.
    [Command]
    private void Cmd_InitBuyEffect()
    {
        Rpc_PlayBuyEffect();
    }

    [ClientRpc]
    private void Rpc_PlayBuyEffect()
    {
        // Stop SFX on Main Player
        if (Player._mainPlayer && Player._mainPlayer._isHostPlayer && 
        Player._mainPlayer.gameObject.scene != gameObject.scene)
            return;

        // Play the Purchase SFX
        _pSound._aSrcGeneral.PlayOneShot(_pSound._purchaseItemSound, 0.25f);
    }

    [ClientRpc]
    private void Rpc_PlaySellEffect()
    {
        // Stop SFX on Main Player
        if (Player._mainPlayer && Player._mainPlayer._isHostPlayer && 
        Player._mainPlayer.gameObject.scene != gameObject.scene)
            return;

        // Do some effects here on the Client running this (My coin drop logic on local effect script)
        _pVisual._coinSellEffect.gameObject.SetActive(false);
        _pVisual._coinSellEffect.gameObject.SetActive(true);
    }
    #endregion

    #region "Item Removal"
    [TargetRpc]
    public void Target_RemoveItem(ItemData _itemData, int _quantity)
    {
        Remove_Item(_itemData, _quantity);
    }

    [ClientCallback]
    public void Remove_Item(ItemData _itemData, int _quantity)
    {
        // Conditional Return
        if (!isLocalPlayer)
            return;

        // Initial Return;
        if (_heldItems.Count <= 0)
            return;

        // Find the assigned script
        _findScriptItem = GameManager._current.LocateItem(_itemData._itemName);

        // Failsafe on Item Not Existing?
        if (!_findScriptItem)
            return;

        // Refine Quantity
        if (_quantity <= 0)
            _quantity = 0;

        // Refine Quantity #2
        if ((_itemData._quantity - _quantity) <= 0)
            _quantity = 0;

        if (_quantity <= 0)
        {
            // Subtract Num Slots
            switch (_findScriptItem._itemType)
            {
                default:
                break;

                case ItemType.GEAR:
                _usedEquipmentSlots--;
                if (_itemData._isEquipped)
                {
                    _pEquipment.Init_UnEquipItem(_itemData);
                }
                break;

                case ItemType.CONSUMABLE:
                _usedConsumableItemSlots--;
                break;

                case ItemType.TRADE:
                _usedTradeItemSlots--;
                break;
            }

            // Remove The Item then Return
            _heldItems.Remove(_itemData);

            // Destroy the List Cell
            TabMenu._current._itemCell.Destroy_ItemCells_SingleListData(_itemData);
        }
        else
            _itemData._quantity -= _quantity;

        // Failsafe 2
        if (_itemData._quantity <= 0)
        {
            // Remove The Item
            _heldItems.Remove(_itemData);

            // Destroy List Cell
            TabMenu._current._itemCell.Destroy_ItemCells_SingleListData(_itemData);
        }

        // Run Through the Item for Quest Progression
        _pQuesting.Apply_QuestItemProgress(_findScriptItem);

        // Save the Data
        if (!_player._bufferingStatus)
            ProfileDataManager._current.Save_ProfileData();
    }

    [Command]
    public void Cmd_DropItem(ItemData _itemData, int _quantity)
    {
        // Assign Quantity if Not Set
        if (!(_quantity > 0))
            _quantity = _itemData._quantity;

        // If the Item is Destroy on Drop, don't do anything more;
        ScriptableItem _sItem = GameManager._current.LocateItem(_itemData._itemName);
        if (_sItem)
        {
            if (_sItem._destroyOnDrop)
            {
                // Init Visual Effect to take it off
                _pEquipment.Rpc_InitVanityRemovalEffect();

                // Target Log Message
                _cb.Target_RecieveMessage("You attempted to drop the " + _itemData._itemName + ", but it vanishes.");

                // Return
                return;
            }
        }

        // Set Temp Item Structure
        ItemData _setItemData = new()
        {
            _itemName = _itemData._itemName,
            _maxQuantity = _itemData._maxQuantity,
            _quantity = _quantity,
            _isEquipped = false,
            _isAltWeapon = false,
            _modifierIndex = _itemData._modifierIndex,
            _slotNumber = 0
        };

        // Drop Item Locally
        GameManager._current.Server_SpawnNetItemObject(gameObject, _setItemData, null,
        transform.position, 0, gameObject.scene);

        // Temper Message
        string _msg = string.Format("Dropped {0}. (-{1})", _setItemData._itemName, _quantity);
        _cb.Target_GameLogicMessage(_msg);
    }
    #endregion

    #region "Item Acquisition"
    // This is a Target_RPC sent from the Item Object to a specific client;
    // This allows them to take the ItemData and add them;
    [TargetRpc]
    public void Target_AddItem(ItemData _itemData)
    {
        Add_Item(_itemData);
    }

    // This function is this client adding what the server sent it;
    [ClientCallback]
    public void Add_Item(ItemData _itemData)
    {
        // Local Parameters
        ItemData _setItemData;
        int _quantity;

        // Conditional Return
        if (!isLocalPlayer)
            return;

        // Find the assigned script
        _findScriptItem = GameManager._current.LocateItem(_itemData._itemName);

        // Failsafe on Item Not Existing
        if (!_findScriptItem)
            return;

        // Refine Quantity
        _quantity = _itemData._quantity;
        if (_quantity <= 0)
            _quantity = 1;

        // Await Message
        string _pickupMessage = string.Format("Picked up {0}. (+{1})", _findScriptItem._itemName, _quantity);

        // Check the Item Type and Follow Protocol;
        switch (_findScriptItem._itemType)
        {
            case ItemType.GEAR:

            // Create a New Item Data;
            _setItemData = new ItemData()
            {
                _itemName = _findScriptItem._itemName,
                _quantity = 1,
                _maxQuantity = 1,
                _isEquipped = false,
                _modifierIndex = _itemData._modifierIndex,
                _slotNumber = _itemData._slotNumber
            };

            // Add Item
            _heldItems.Add(_setItemData);

            // Update UI
            TabMenu._current._itemCell.Create_ItemListData(_setItemData);

            // Add Num Slots
            _usedEquipmentSlots++;
            break;

            case ItemType.CONSUMABLE:

            // Stack or Add Item
            Add_ConsumableTradeItem(_findScriptItem._itemType);

            break;

            case ItemType.TRADE:

            // Stack or Add Item
            Add_ConsumableTradeItem(_findScriptItem._itemType);

            break;
        }

        // Log Message
        _cb.Init_GameLogicMessage(_pickupMessage);

        // Run Through the Item for Quest Progression
        _pQuesting.Apply_QuestItemProgress(_findScriptItem);

        // Consuming Cursor Usage
        _findScriptItem = null;

        // Save the Data
        if (!_player._bufferingStatus)
            ProfileDataManager._current.Save_ProfileData();

        void Add_ConsumableTradeItem(ItemType _setItemType)
        {
            // Linear Check
            for (int i = 0; i < _heldItems.Count; i++)
            {
                // Check the Name
                if (_heldItems[i]._itemName != _findScriptItem._itemName)
                    continue;

                // Check the Cap and Add
                if (_heldItems[i]._quantity + _quantity < _heldItems[i]._maxQuantity + 1)
                {
                    _heldItems[i]._quantity = _heldItems[i]._quantity + _quantity;
                    return;
                }
            }

            // Create a New Item Data;
            _setItemData = new ItemData()
            {
                _itemName = _findScriptItem._itemName,
                _quantity = _quantity,
                _maxQuantity = _findScriptItem._maxStackAmount,
                _isEquipped = false,
                _modifierIndex = -1,
                _slotNumber = _itemData._slotNumber
            };

            // Add Item
            _heldItems.Add(_setItemData);

            // Update UI
            TabMenu._current._itemCell.Create_ItemListData(_setItemData);

            // Add Num Slots
            if (_setItemType == ItemType.CONSUMABLE)
                _usedConsumableItemSlots++;
            if (_setItemType == ItemType.TRADE)
                _usedTradeItemSlots++;
        }
    }

    #endregion

    #region "Consumable Usage"
    [ClientCallback]
    public void Init_UseConsumable(ScriptableConsumable _scriptConsumable, ItemData _itemData)
    {
        // Buffer Return
        foreach (ConsumableBuffer _existingBuffer in _consumableBuffers)
        {
            if (_scriptConsumable == _existingBuffer._scriptableConsumable)
            {
                // A healthy stacked effect
                ErrorPromptTextManager.current.Init_ErrorPrompt("Consumable On Cooldown");
                return;
            }
        }

        // Initial Conditions
        if (_consumableUseBuffer > 0)
            return;

        // Misscellaneous Failsafes
        if (_player._currentPlayerCondition == PlayerCondition.DEAD)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
            return;
        }

        // Zone Check
        if (_player._playerZoneType != ZoneType.Safe)
        {
            if (_scriptConsumable._useOnlyInTown)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Safe Zone Only");
                return;
            }
        }

        // Level Check
        if (_pStats._currentLevel < _scriptConsumable._levelRequirement)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt(
            string.Format("Low Level (Req: Lv-{0})", _scriptConsumable._levelRequirement));
            return;
        }

        // Class Check
        if (_scriptConsumable._baseClassRequirement)
        {
            if (_pStats._class != _scriptConsumable._baseClassRequirement)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Invalid Class");
                return;
            }
        }

        // If Set to Returns True;
        if (!_scriptConsumable.CanUseConsumable(_statusEntity, true))
        {
            return;
        }

        // Use Consumable
        _scriptConsumable.Use_Consumable(_statusEntity);

        // Communicate use with Server
        Cmd_UseConsumable(_itemData);

        // Subtract locally
        Init_RemoveConsumableItemData(_itemData);

        // Consumable Buffer
        ConsumableBuffer _buffer = new ConsumableBuffer()
        {
            _scriptableConsumable = _scriptConsumable,
            _bufferTimer = _scriptConsumable._consumableCooldown
        };
        _consumableBuffers.Add(_buffer);
    }

    [ClientCallback]
    private void Init_RemoveConsumableItemData(ItemData _itemData)
    {
        int _tempCalc = _itemData._quantity - 1;
        if (_tempCalc <= 0)
        {
            Remove_Item(_itemData, 0);
        }
        else
        {
            _itemData._quantity = _tempCalc;
        }

        // UI Element Buffers
        _consumableUseBuffer = 0.35f;
    }

    [Command]
    public void Cmd_UseConsumable(ItemData _itemData)
    {
        // Condition Check
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE)
            return;

        // Buffers
        if (_consumableUseBuffer > 0)
            return;

        // Locate Item (GameManager is available on the Server)
        ScriptableItem _sItem = GameManager._current.LocateItem(_itemData._itemName);
        if (!_sItem)
            return;
        ScriptableConsumable _sConsumable = (ScriptableConsumable)_sItem;
        if (_pStats._currentLevel < _sConsumable._levelRequirement)
            return;

        // If Host, Skip Applying the Heal/Hinder Effect
        if (!isLocalPlayer)
        {
            _sConsumable.Use_Consumable(_statusEntity);
        }

        // Start Buffers
        if (_sConsumable._consumableObject)
        {
            Spawn_ConsumableObject(_player, _sConsumable._itemName);
            Rpc_Init_ConsumableObject(_player, _sConsumable._itemName);
        }
        _consumableUseBuffer = 0.4f;
    }

    [ClientRpc]
    private void Rpc_Init_ConsumableObject(Player _setPlayer, string _consumableTag)
    {
        // Host Condition Failsafe for Sending Local RPC to Host
        if (isServer)
            return;

        // Process
        Spawn_ConsumableObject(_setPlayer, _consumableTag);
    }

    // This is called when a player animator uses a consumable
    private void Spawn_ConsumableObject(Player _setPlayer, string _consumableTag)
    {
        // Parameter Failsafe
        if (Player._mainPlayer && 
        _setPlayer.Network_playerMapInstance != Player._mainPlayer.Network_playerMapInstance)
            return;

        // Find the Item
        ScriptableItem _sItem = GameManager._current.LocateItem(_consumableTag);
        if (!_sItem)
            return;
        if (_sItem._itemType != ItemType.CONSUMABLE)
            return;

        ScriptableConsumable _sConsumable = (ScriptableConsumable)_sItem;

        // Spawn the Respective Denfeder Sprite Object
        GameObject _obj = PoolManager._current.GenerateObject(_sConsumable._consumableObject,
        "", 2.75f);

        // Find the Component and Assign that Status Entity Source
        if (_obj.GetComponent<ConditionObject>())
        {
            ConditionObject _tmpConditionObj = _obj.GetComponent<ConditionObject>();
            _tmpConditionObj._statusEntity = GetComponent<StatusEntity>();
        }

        // Add Ability to Orbit the Player;
        _obj.transform.SetParent(_setPlayer.transform);
        _obj.transform.SetPositionAndRotation(_setPlayer.transform.position, Quaternion.identity);
        _obj.transform.SetAsLastSibling();

        // Source Combat Parenting
        if (_obj.GetComponentInChildren<CombatCollider>())
        {
            CombatCollider _cRef = _obj.GetComponentInChildren<CombatCollider>();
            _cRef._parentObject = gameObject;
            _obj.transform.SetParent(null);
        }
    }
    #endregion

    #region "Server Based Inventory Saves and Logic"
    [TargetRpc]
    public void Target_LoadInventoryProfile()
    {
        // Conditional Return
        if (!isLocalPlayer)
            return;

        ItemData[] _dataArray = ProfileDataManager._current._characterFile._inventoryProfile;
        for (int i = 0; i < _dataArray.Length; i++)
        {
            int _modifierIndex = _dataArray[i]._modifierIndex;
            int _slotNum = _dataArray[i]._slotNumber;
            int _quantity = _dataArray[i]._quantity;
            int _maxQuantity = _dataArray[i]._maxQuantity;
            bool _isEquipped = _dataArray[i]._isEquipped;
            bool _isAltWeapon = _dataArray[i]._isAltWeapon;

            // Locate the Item
            ScriptableItem _sItem = GameManager._current.LocateItem(_dataArray[i]._itemName);
            if (!_sItem)
                continue;

            // Verify Gear Information
            ItemData _setItemData;
            if (_sItem._itemType == ItemType.GEAR)
            {
                ScriptableEquipment _equipSource = (ScriptableEquipment)_sItem;
                if (_dataArray[i]._modifierIndex > _equipSource._equipModifierSlots.Length - 1)
                    _modifierIndex = -1;
                if (_equipSource._equipModifierSlots == null && _dataArray[i]._modifierIndex > -1)
                    _modifierIndex = -1;
                _quantity = 1;
                _maxQuantity = 1;
            } else
            // Verify Stack Limit
            {
                if (_quantity > _sItem._maxStackAmount)
                    _quantity = _sItem._maxStackAmount;
                _maxQuantity = _sItem._maxStackAmount;
                _modifierIndex = -1;
                _isEquipped = false;
                _isAltWeapon = false;
            }

            // Check Capacities
            if (_slotNum < 0)
                _slotNum = 0;
            if (_slotNum > GameManager._current._statLogics._maxInventorySlotStruct._maxConsumableItemSlots)
                _slotNum = GameManager._current._statLogics._maxInventorySlotStruct._maxConsumableItemSlots;

            // Set the ItemData
            _setItemData = new ItemData()
            {
                // Purchase Information
                _itemName = _dataArray[i]._itemName,
                _quantity = _quantity,
                _maxQuantity = _maxQuantity,
                _isEquipped = _isEquipped,
                _isAltWeapon = _isAltWeapon,
                _slotNumber = _slotNum,
                _modifierIndex = _modifierIndex,
            };

            // Add used slots
            switch (_sItem._itemType)
            {
                default:
                break;

                case ItemType.GEAR:
                _usedEquipmentSlots++;
                break;

                case ItemType.CONSUMABLE:
                _usedConsumableItemSlots++;
                break;

                case ItemType.TRADE:
                _usedTradeItemSlots++;
                break;
            }

            // Add Item
            _heldItems.Add(_setItemData);

            if (_setItemData._isEquipped == true)
                _pEquipment.Init_EquipItem(_setItemData);
        }

        // Call to Create the Item List
        TabMenu._current._itemCell.Create_AllItemListDataEntries();
    }
    #endregion

    #region Weaver
    public MaxInventorySlotStruct Network_maxInventoryStruct { get => _maxInventoryStruct; set => GeneratedSyncVarSetter(value, ref _maxInventoryStruct, 1UL, null); }
    public int Network_heldCurrency { get => _heldCurrency; set => GeneratedSyncVarSetter(value, ref _heldCurrency, 2UL, null); }
    #endregion
}
