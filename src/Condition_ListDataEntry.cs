/*
 * Draws one active condition as an icon, refreshed every frame from its ConditionData. Timed
 * conditions get a rounded countdown, a radial fill, a backdrop color by type, and a blinking icon
 * near expiry. Permanent ones only hide the counter. Hovering builds a generic tooltip, and the
 * entry remembers this so that destroying it while hovered also hides the tooltip.
 */
using Mirror;


using UnityEngine;
using UnityEngine.UI;

public class ConditionListDataEntry : MonoBehaviour
{
    [Header("Condition Cell ListData")]
    public ConditionData _conditionData = null;

    [SerializeField]
    private Image _conditionIcon = null;
    [SerializeField]
    private Image _conditionIconBackdrop = null;

    [SerializeField]
    private Image _conditionDurationFill = null;
    [SerializeField]
    private Text _conditionDurationCounter = null;

    [SerializeField]
    private CanvasGroup _canvasGroup = null;

    /// <summary>
    /// Only true between showing the tooltip and Disable_Tooltip; OnDestroy reads it so that an
    /// entry never hides a tooltip it did not open.
    /// </summary>
    private bool _isHoveredOver = false;

    void Update()
        => Handle_ConditionData();

    void Handle_ConditionData()
    {
        // Until a condition asset is assigned, nothing on the cell is touched, including the icon
        // and the counter.
        if (_conditionData._scriptableCondition == false)
        {
            return;
        }

        // ~ Initial Set Behavior
        _conditionIcon.enabled = (_conditionData._scriptableCondition._conditionIcon != false);
        if (_conditionData._scriptableCondition._conditionIcon != false)
        {
            _conditionIcon.sprite = _conditionData._scriptableCondition._conditionIcon;
        }

        // ~ Permanence Behavior
        if (_conditionData._scriptableCondition._isPermanent)
        {
            // ~ This Condition Does Not Have A DURATION COUNTER
            if (_conditionDurationCounter)
            {
                _conditionDurationCounter.enabled = false;
            }
        }
        else
        {
            // ~ This Condition Has A DURATION COUNTER
            if (_conditionDurationCounter)
            {
                _conditionDurationCounter.enabled = true;
            }

            // Mathf.RoundToInt rounds halves to even: 2.5 shows "2" and 3.5 shows "4".
            int _roundedNum = Mathf.RoundToInt(_conditionData._currentDuration);
            if (_conditionDurationCounter)
            {
                _conditionDurationCounter.text = string.Format("{0}", _roundedNum);
            }

            if (_conditionDurationFill)
            {
                // Fill is the share of time left: 4.5 seconds left of a 9 second duration gives
                // 0.5.
                _conditionDurationFill.fillAmount = (_conditionData._currentDuration / _conditionData._scriptableCondition._duration);
            }

            // ~ If Under 3 Seconds, Iconflash
            if (_conditionData._currentDuration <= 3f)
            {
                // Without this check, every frame under the threshold would start another
                // repeating invoke on top of the running one.
                if (!IsInvoking("FlashIcon"))
                {
                    // The alpha flips every 0.035 seconds, so the icon blinks on and off quickly.
                    InvokeRepeating("FlashIcon", 0f, .0350f);
                }
            }
            else
            {
                CancelInvoke("FlashIcon");
                // The alpha is reset because the blink may have stopped while the icon was at 0.
                _canvasGroup.alpha = 1f;
            }

            // ~ Fetch Color From ConditionType
            switch (_conditionData._scriptableCondition._conditionType)
            {
                case ConditionType.BOON:
                    _conditionIconBackdrop.color = Color.cyan;
                    break;

                case ConditionType.BLEED:
                    _conditionIconBackdrop.color = Color.red;
                    break;

                case ConditionType.CURE:
                    _conditionIconBackdrop.color = Color.green;
                    break;

                case ConditionType.CURSE:
                    _conditionIconBackdrop.color = Color.magenta;
                    break;

                case ConditionType.POISON:
                    _conditionIconBackdrop.color = Color.yellow;
                    break;

                case ConditionType.SNARE:
                    _conditionIconBackdrop.color = Color.grey;
                    break;

                // Other types leave the backdrop color unchanged.
                default:
                    break;
            }
        }
    }

    void FlashIcon()
    {
        // An exact comparison holds because only 0 and 1 are ever written to the alpha.
        if (_canvasGroup.alpha == 0)
        {
            _canvasGroup.alpha = 1f;
        }
        else
        {
            _canvasGroup.alpha = 0f;
        }
    }

    public void ToolTip_DisplayConditionInfo()
    {
        // The tooltip is cleared before the anchor is moved, then filled and shown, so stale text
        // is not displayed at the new position.
        ToolTipManager._current.Apply_GenericToolTip(string.Empty);

        string _starting_text = string.Format("<b>{0} {1}</b> ({2})",
            _conditionData._scriptableCondition._conditionName,
            _conditionData._scriptableCondition._conditionRank,
            _conditionData._scriptableCondition._conditionType);

        _starting_text += "\n" + _conditionData._scriptableCondition._conditionDescription;

        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(
            new Vector2(0f, 35f));

        ToolTipManager._current.Apply_GenericToolTip(_starting_text);
        ToolTipManager._current._genericToolTip.Enable_ToolTip();
        _isHoveredOver = true;
    }

    /// <summary>
    /// Covers an entry that is removed while the pointer is still over it, when no exit event
    /// reaches Disable_Tooltip.
    /// </summary>
    void OnDestroy()
    {
        if (_isHoveredOver)
        {
            ToolTipManager._current._genericToolTip.Disable_ToolTip();
        }
    }

    public void Disable_Tooltip()
    {
        ToolTipManager._current._genericToolTip.Disable_ToolTip();
        _isHoveredOver = false;
    }
}
