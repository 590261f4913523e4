/*
 * Base tooltip that keeps its transform at the mouse position plus a configurable offset each
 * frame. Enable_ToolTip shows the linked MenuElement only after a _tooltipTime delay, and
 * Disable_ToolTip cancels any pending show and hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TooltipElement : MonoBehaviour
{
    [Header("Tooltip Element")]

    [SerializeField]
    private MenuElement _toolTipMenuElement = null;

    public Text _toolTipName = null;
    public Text _toolTipSubName = null;
    public Text _toolTipDescription = null;
    public Image _toolTipIcon = null;

    [SerializeField]
    private Vector3 _toolTipAnchorCursor = Vector3.zero;
    [SerializeField]
    private float _tooltipTime = 0.35f;

    #region Utility Methods

    public void Enable_ToolTip()
    {
        // Stopping coroutines first means repeated enables restart the delay instead of queuing
        // several pending shows.
        StopAllCoroutines();
        StartCoroutine(Init_TooltipDisplay());
    }

    public virtual void Disable_ToolTip()
    {
        // This also cancels a pending delayed show, so a tooltip disabled within the delay never
        // appears.
        StopAllCoroutines();

        if (_toolTipMenuElement)
        {
            _toolTipMenuElement.isEnabled = false;
        }
    }

    #endregion

    public virtual void Update()
    {
        // The offset is added in screen-pixel space, because the base is Input.mousePosition.
        Vector3 _tooltipAnchor = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + _toolTipAnchorCursor;
        transform.position = _tooltipAnchor;
    }

    public void Set_TooltipAnchorPos(Vector3 _newPos) => _toolTipAnchorCursor = _newPos;

    #region Cor

    private IEnumerator Init_TooltipDisplay()
    {
        yield return new WaitForSeconds(_tooltipTime);

        if (_toolTipMenuElement)
        {
            _toolTipMenuElement.isEnabled = true;
        }
    }

    #endregion
}
