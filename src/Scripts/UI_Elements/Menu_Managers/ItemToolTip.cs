/*
 * Shows a tooltip for a non-equipment item and rebuilds it every frame from _scriptItem while that
 * is set. Update calls Apply_ItemStats, which fills the name, rarity colours, icon, trade-mode
 * sell value, recovery lines for status consumables, and the type label with its usability icon. A
 * null item hides the tooltip, and Disable_ToolTip resets the item and quantity.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemToolTip : TooltipElement
{
    #region Items
    [Header("Item Tooltip")]

    public ScriptableItem _scriptItem = null;

    [Space(3)]
    [SerializeField] private Text _itemToolTipType = null;
    [SerializeField] private Image _itemIconBackground = null;
    [SerializeField] private Image _itemErrorIcon = null;

    #region Toolpip Tabs
    [Space(3)]

    [SerializeField] private GameObject _consumableUseTab = null;
    [SerializeField] private Text _consumableDescription = null;
    #endregion

    #region SELL Tooltip
    [Space(3)]

    [SerializeField] private GameObject _vendorValueTab = null;
    [SerializeField] private Text _vendorValueCounter = null;

    /// <summary>
    /// Stack size used to total the sell value; Disable_ToolTip resets it to 1.
    /// </summary>
    public int _setItemQuantity = 1;
    public int _vendorValue = 0;
    #endregion
    #endregion

    public override void Update()
    {
        base.Update();
        Apply_ItemStats();
    }

    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();

        _setItemQuantity = 1;
        _scriptItem = null;
    }

    public void Apply_ItemStats()
    {
        // A null item hides the tooltip. Disable_ToolTip then clears the item, so later frames
        // keep taking this branch until a new item is set.
        if (!_scriptItem)
        {
            Disable_ToolTip();
        }
        else
        {
            _toolTipName.text = _scriptItem._itemName ?? "";
            // Reads TabMenu._current directly, so a TabMenu must exist while an item is shown.
            _vendorValueTab.SetActive(TabMenu._current._itemTradeMode);
            if (TabMenu._current._itemTradeMode)
            {
                // A stack shows the per-unit price in grey followed by the total, so value 5 with
                // quantity 3 prints "(x5 each) 15".
                if (_setItemQuantity > 1)
                {
                    _vendorValueCounter.text = string.Format("<color=grey>(x{0} each)</color> {1}", _vendorValue, _vendorValue * _setItemQuantity);
                }
                else
                {
                    _vendorValueCounter.text = string.Format("{0}", _vendorValue);
                }
            }

            if (string.IsNullOrEmpty(_scriptItem._itemDescription))
            {
                _toolTipDescription.gameObject.SetActive(false);
            }
            else
            {
                _toolTipDescription.gameObject.SetActive(true);
                _toolTipDescription.text = _scriptItem._itemDescription ?? "";

                //Consumable Item
                if (_scriptItem.GetType() == typeof(ScriptableStatusConsumable))
                {
                    // Recovery lines are built only for items of exactly
                    // ScriptableStatusConsumable type that have a description. Each positive
                    // amount adds one line, and the tab is hidden if none are positive.
                    ScriptableStatusConsumable _consumable = (ScriptableStatusConsumable)_scriptItem;
                    
                    int _hpApply = _consumable._healthApply;
                    int _manaApply = _consumable._manaApply;
                    int _staminaApply = _consumable._staminaApply;
                    int _expGain = _consumable._expGain;

                    _consumableDescription.text = "<color=lime>";
                    bool _hasStat = false;

                    if (_hpApply > 0)
                    {
                        _consumableDescription.text += string.Format("Recovers {0} Health.", _consumable._healthApply);
                        _hasStat = true;
                    }

                    if (_manaApply > 0)
                    {
                        if (_hasStat)
                            _consumableDescription.text += "\n";

                        _consumableDescription.text += string.Format("Recovers {0} Mana.", _consumable._manaApply);
                        _hasStat = true;
                    }

                    if (_staminaApply > 0)
                    {
                        if (_hasStat)
                            _consumableDescription.text += "\n";

                        _consumableDescription.text += string.Format("Recovers {0} Stamina.", _consumable._staminaApply);
                        _hasStat = true;
                    }

                    if (_expGain > 0)
                    {
                        if (_hasStat)
                            _consumableDescription.text += "\n";

                        _consumableDescription.text += string.Format("Gain {0} Experience on use.", _consumable._expGain);
                        _hasStat = true;
                    }

                    _consumableDescription.text += "</color>";

                    _consumableUseTab.SetActive(_hasStat);
                }
                else
                {
                    _consumableUseTab.SetActive(false);
                }
            }

            //Colors
            _toolTipName.color = GameManager._current._statLogics._itemRarityColors[(int)_scriptItem._itemRarity];
            _toolTipSubName.color = GameManager._current._statLogics._itemRarityColors[(int)_scriptItem._itemRarity];
            _itemIconBackground.color = GameManager._current._statLogics._itemRarityColors[(int)_scriptItem._itemRarity];

            _toolTipSubName.text = string.Format("[{0}]", _scriptItem._itemRarity);
            _toolTipIcon.sprite = _scriptItem._itemIcon;

            // Only CONSUMABLE and TRADE are handled; for other types the type text and error icon
            // keep their previous values. The CONSUMABLE case casts to ScriptableConsumable, so
            // items of that type must be of that class.
            switch(_scriptItem._itemType)
            {
                case ItemType.CONSUMABLE:
                    _itemToolTipType.text = "Consumable";
                    ScriptableConsumable _consumeItem = (ScriptableConsumable)_scriptItem;
                    // The error icon shows when the consumable cannot be used on the main player's
                    // StatusEntity.
                    _itemErrorIcon.enabled = !_consumeItem.CanUseConsumable(Player._mainPlayer.GetComponent<StatusEntity>(), false);
                    break;
                case ItemType.TRADE:
                    _itemToolTipType.text = "Trade Item";
                    _itemErrorIcon.enabled = false;
                    break;
            }
        }
    }

}
