/*
 * Base class for each tab menu page. Awake caches the MenuElement and RectTransform, then hands
 * setup to the subclass through Cell_OnAwake. Each frame it destroys its list entries while there
 * is no game manager or main player; otherwise it caches the player and runs the subclass's
 * Handle_CellUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MenuElement))]
public abstract class TabMenuCell : MonoBehaviour
{
    [HeaderAttribute("In Game Menu Cell")]
    public string                       _menuCell_tag           = string.Empty;
    public MenuElement                  _menuCellElement        = null;
    public RectTransform                _menuCellRect           = null;

    [HideInInspector] public Player     _mainPlayer;

    [Header("Menu Cell Scrollview List")]
    public GameObject                   _listDataObject_prefab  = null;
    public Transform                    _cell_ScrollViewContent = null;
    /// <summary>
    /// Entries here own spawned GameObjects; Clear_ListData destroys each one and then empties the
    /// list.
    /// </summary>
    public List<ListDataEntry>          _listDataEntries        = new List<ListDataEntry>();
    /// <summary>
    /// True for a short window after a network command so subclasses can disable the matching
    /// buttons.
    /// </summary>
    public bool _bufferCommandRequest;
    #region Parameters
        public abstract void Cell_OnAwake();
        public abstract void Handle_CellUpdate();
    #endregion

    private void Awake() 
    {
        _menuCellElement        = GetComponent<MenuElement>();
        _menuCellRect           = GetComponent<RectTransform>();
        Cell_OnAwake();        
    }

    private void Update() 
    {
        if(!GameManager._current || !Player._mainPlayer)
        { Clear_ListData(); }
        else
        {
            if(_mainPlayer == null)
            { _mainPlayer = Player._mainPlayer; }

            Handle_CellUpdate();
        }
    }

    public void Clear_ListData()
    {
        if(_listDataEntries.Count <= 0)
        { return; }

        for(int i = 0; i < _listDataEntries.Count; i++)
        { Destroy(_listDataEntries[i].gameObject); }

        _listDataEntries.Clear();
    }
    
    /// <summary>
    /// Only schedules a reset when none is pending, so calls during an open window neither extend
    /// nor restart it. Example: a call at time 0 with 3.5 seconds, then another at 1, still clears
    /// the flag at 3.5.
    /// </summary>
    public void Init_CommandBuffer(float time)
    {
        if(!IsInvoking("Refresh_CommandBufferRequester"))
        { 
            Invoke("Refresh_CommandBufferRequester", time);    
            _bufferCommandRequest = true;
        }
    }

    private void Refresh_CommandBufferRequester() => _bufferCommandRequest = false;
}
