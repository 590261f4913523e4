/*
 * Single scene-wide access point to the four tooltips. The Apply_* methods only assign the data
 * fields each tooltip reads in its own Update. While the cursor is locked, it forces every
 * tooltip's CanvasGroup alpha to 0 each frame.
 */
using UnityEngine;

public class ToolTipManager : MonoBehaviour
{
    [Header("Tooltip Management")]
    public TooltipElement _genericToolTip = null;
    public SkillToolTip _skillToolTip = null;
    public ItemToolTip _itemToolTip = null;
    public EquipToolTip _equipToolTip = null;

    public static ToolTipManager _current
    {
        get;
        private set;
    }

    private void Awake()
    {
        // The first instance becomes _current, and any later one destroys its whole GameObject;
        // _current is never reset here.
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // Alpha is only forced to 0 here and is never restored by this class once the cursor
        // unlocks.
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            _genericToolTip.GetComponent<CanvasGroup>().alpha = 0;
            _skillToolTip.GetComponent<CanvasGroup>().alpha = 0;
            _itemToolTip.GetComponent<CanvasGroup>().alpha = 0;
            _equipToolTip.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    public void Disable_AllTooltips()
    {
        _genericToolTip.Disable_ToolTip();
        _skillToolTip.Disable_ToolTip();
        _itemToolTip.Disable_ToolTip();
        _equipToolTip.Disable_ToolTip();
    }

    public void Apply_GenericToolTip(string _message)
    {
        // A null message is shown as empty text.
        _genericToolTip._toolTipDescription.text = _message ?? "";
    }

    public void Apply_SkillDataToolTip(ScriptableSkill _scriptSkill, SkillStruct _skillStruct)
    {
        _skillToolTip._scriptSkill = _scriptSkill;
        _skillToolTip._skillStruct = _skillStruct;
    }

    public void Apply_ItemDataToolTip(ScriptableItem _scriptItem)
    {
        _itemToolTip._scriptItem = _scriptItem;
    }

    public void Apply_EquipDataToolTip(ScriptableEquipment _scriptEquip)
    {
        _equipToolTip._setScriptEquip = _scriptEquip;
    }
}
