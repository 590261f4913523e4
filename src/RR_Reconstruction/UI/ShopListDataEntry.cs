/*
 * Drives one row of a shopkeeper's item list. Each frame, Update looks up the row's stock entry by
 * _keyID in the NPC's buyback or vendor collection. It then refreshes the icon, selection
 * highlight, stock text and backdrop color from that entry. Hovering shows the equipment or item
 * tooltip with the vendor cost. Shift plus left click buys one unit through ShopkeepManager, while
 * any other mouse button opens the purchase prompt for this row and cancels the sell prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mirror;

public class ShopListDataEntry : ListDataEntry, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("ShopList Data Entry")]
    public FriendlyNPCBehavior _shopkeepNPC = null;
    public ScriptableItem _scriptableItem = null;
    public ItemData _itemData = null;

    /// <summary>
    /// Counts down by Time.deltaTime in Update and is clamped to zero once it runs out.
    /// </summary>
    private float _commandBuffer = 0;

    /// <summary>
    /// Keys the NPC collection chosen by _isbuybackItem and is also passed to Init_PurchaseItem.
    /// </summary>
    public string _keyID = string.Empty;
    public bool _isbuybackItem = false;

    [Space]
    public Image _itemCellBackdrop = null;
    public Image _itemIcon = null;
    public Image _selectionHighlight = null;
    public Image _infiniteQuantityIcon = null;
    public Text _stockQuantityText = null;

    #region Tooltip Stuffs

    public void OnPointerEnter(PointerEventData eventData)
    {
        this._isHighlighted = true;

        // GEAR items are cast to ScriptableEquipment for the equipment tooltip, which also
        // receives this row's ItemData; every other type uses the plain item tooltip.
        bool isEquip = this._scriptableItem._itemType == ItemType.GEAR;

        if (isEquip)
        {
            ToolTipManager._current.Apply_EquipDataToolTip(this._scriptableItem as ScriptableEquipment);
            ToolTipManager._current._equipToolTip._setItemData = this._itemData;
            ToolTipManager._current._equipToolTip._vendorValue = this._scriptableItem._vendorCost;
            ToolTipManager._current._equipToolTip.Set_TooltipAnchorPos(new Vector3(215f, 0f, 0f));
            ToolTipManager._current._equipToolTip.Enable_ToolTip();
        }
        else
        {
            ToolTipManager._current.Apply_ItemDataToolTip(this._scriptableItem);
            ToolTipManager._current._itemToolTip._vendorValue = this._scriptableItem._vendorCost;
            ToolTipManager._current._itemToolTip.Set_TooltipAnchorPos(new Vector3(185f, 0f, 0f));
            ToolTipManager._current._itemToolTip.Enable_ToolTip();
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        this._isHighlighted = false;
        // Both tooltips are hidden because the entry does not record which one OnPointerEnter
        // showed.
        StopAllCoroutines();

        ToolTipManager._current._itemToolTip.Disable_ToolTip();
        ToolTipManager._current._equipToolTip.Disable_ToolTip();
    }

    #endregion

    public void OnPointerDown(PointerEventData eventData)
    {       
        // A left click does something only while LeftShift is held, and then it buys a single
        // unit. Every non-left button goes to the prompt branch instead.
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            if (Input.GetKey(KeyCode.LeftShift) == true)
            {
                ShopkeepManager._current.Init_PurchaseItem(this._scriptableItem, 1, this._keyID);
            }
        }
        else
        {
            // Hides both tooltips, then switches from any sell prompt to the purchase prompt for
            // this row.
            ToolTipManager._current._itemToolTip.Disable_ToolTip();
            ToolTipManager._current._equipToolTip.Disable_ToolTip();

            ShopkeepManager._current.Init_PurchasePromptWindow(this);
            ShopkeepManager._current.Cancel_SellPrompt();
        }
    }

    void Update()
    {
        // Unbound rows and a closed shop skip the whole refresh, so the row keeps whatever it last
        // drew.
        if (this._shopkeepNPC == null || this._scriptableItem == null) { return; }

        if (ShopkeepManager._current._isOpen == false) { return; }

        ShopkeepItemStruct itemStruct;
        // _keyID must name an entry in the collection selected by _isbuybackItem.
        if(this._isbuybackItem) { itemStruct = this._shopkeepNPC._syncBuybackItems[this._keyID];}
        else { itemStruct = this._shopkeepNPC._vendorItems[this._keyID]; }

        this._itemIcon.sprite = this._scriptableItem._itemIcon;

        _selectionHighlight.enabled = ShopkeepManager._current._selectedPurchaseListEntry == this;

        // command buffer
        if (this._commandBuffer > 0f) { this._commandBuffer -= Time.deltaTime; }
        else { this._commandBuffer = 0f; }        

        _infiniteQuantityIcon.enabled = itemStruct._isInfiniteStock;

        if (itemStruct._isInfiniteStock == true)
        {
            // Infinite stock shows no number; the infinite icon enabled above stands in for it.
            _stockQuantityText.text = $"";
            _stockQuantityText.color = Color.yellow;
        }
        else
        {
            // Finite stock shows the count, except that values above 9999 show as "*" (12000
            // becomes *). A count of zero or less turns the text red.
            _stockQuantityText.text = $"{itemStruct._stockQuantity}";
            if (itemStruct._stockQuantity > 9999)
            {
                _stockQuantityText.text = $"*";
            }

            if (itemStruct._stockQuantity <= 0)
            {
                this._stockQuantityText.color = Color.red;
            }
            else
            {
                this._stockQuantityText.color = Color.yellow;
            }
        }

        // item cell background
        this._itemCellBackdrop.color = GameManager._current._statLogics._itemRarityColors[(byte)this._scriptableItem._itemRarity];

        // Gear with a modifier (index above -1) is drawn one rarity color higher: rarity byte 2
        // picks color entry 3.
        if(this._itemData._modifierIndex > -1)
        {
            if(this._scriptableItem._itemType == ItemType.GEAR)
            {
                ScriptableEquipment gear = (ScriptableEquipment)this._scriptableItem;
                
                this._itemCellBackdrop.color = GameManager._current._statLogics._itemRarityColors[((byte)gear._itemRarity) + 1];
            }
        }

        // A sold-out row overrides any rarity color with red, so this check has to come last.
        if (itemStruct._stockQuantity <= 0)
        {
            this._itemCellBackdrop.color = Color.red;
        }
    }
}
