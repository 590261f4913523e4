/*
 * Builds a paged list of zone entries for a world portal, eight entries per page container,
 * showing only the slots whose map lock ID the main player has attuned. Refresh_ZoneEntries
 * rebuilds all entries and containers from the portal. Change_ZoneSelectionPage steps between
 * pages and selects the first entry on the new page. Update shows the menu element each frame and
 * flags whichever entry matches the portal's selected slot. The page buttons' interactable state
 * is set by the refresh, the page change and the CurrentZoneSelectionPage setter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoneSelectionManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static ZoneSelectionManager _current;

    public WorldPortal _worldPortal = null;
    public List<GameObject> _zoneSelectPrefabs = new List<GameObject>();
    public List<GameObject> _zoneSelectContentContainers = new List<GameObject>();
    [Header("Zone Select Management")]
    [SerializeField] MenuElement _zoneSelectElement = null;
    [SerializeField] GameObject _zoneSelectPrefab = null;
    [SerializeField] GameObject _contentContainerPrefab = null;
    [SerializeField] Transform _mainContainer = null;
    [SerializeField] Button _previousPageButton;
    [SerializeField] Button _nextPageButton;
    int _currentZoneSelectionPage = 0;
    public int CurrentZoneSelectionPage
    {
        get
        {
            return _currentZoneSelectionPage;
        }
        // Change_ZoneSelectionPage makes both buttons interactable first, so this setter only
        // turns off the button at the edge reached. A value at or above the last container index
        // is limited to that index and disables next; a value at or below zero disables previous.
        set
        {
            var min = 0;
            var max = _zoneSelectContentContainers.Count - 1;

            if (!(value > min))
            {
                _currentZoneSelectionPage = 0;

                _previousPageButton.interactable = false;
            }

            if (!(value < max))
            {
                value = max;
                _nextPageButton.interactable = false;
            }

            _currentZoneSelectionPage = value;
        }
    }
    public bool _isOpen = false;

    private void Awake()
    {
        _current = this;
        _zoneSelectElement.isEnabled = false;
    }

    private void Update()
    {
        if (!Player._mainPlayer) return;
        // Even while _isOpen is true, the element stays disabled whenever the main player's
        // buffering status is set.
        _zoneSelectElement.isEnabled = _isOpen && !Player._mainPlayer._bufferingStatus;

        for (int i = 0; i < _zoneSelectPrefabs.Count; i++)
        {
            var _selectionEntry = _zoneSelectPrefabs[i].GetComponent<ZoneSelectionEntry>();

            // _dataID is the slot index in the portal, not the position in this list, so the match
            // still holds when unattuned slots were skipped.
            if (_selectionEntry._dataID == _worldPortal._selectedPortalEntry)
            {
                _selectionEntry._isSelected = true;
            }
            else
            {
                _selectionEntry._isSelected = false;
            }
        }
    }

    public void Refresh_ZoneEntries()
    {
        if (!_worldPortal) return;

        // The field is written directly so the setter's button handling does not run; the buttons
        // are set at the end of the refresh instead.
        _currentZoneSelectionPage = 0;

        for (int i = 0; i < _zoneSelectPrefabs.Count; i++)
        {
            Destroy(_zoneSelectPrefabs[i]);
        }
        for (int i = 0; i < _zoneSelectContentContainers.Count; i++)
        {
            Destroy(_zoneSelectContentContainers[i]);
        }

        _zoneSelectPrefabs.Clear();
        _zoneSelectContentContainers.Clear();

        // This first container is page zero and stays active. It is created even when no slot is
        // attuned.
        GameObject _newContentContainer = Instantiate(_contentContainerPrefab, _mainContainer);
        Transform _parentToSet = _newContentContainer.transform;
        _zoneSelectContentContainers.Add(_newContentContainer);

        for (int i = 0; i < _worldPortal._worldPortalSlots.Length; ++i)
        {
            if (!Player._mainPlayer._waypointAttunements.Contains(_worldPortal._worldPortalSlots[i]._mapLockID))
            {
                continue;
            }
            else
            {
                // A new hidden page starts each time a positive multiple of eight entries exists.
                // With 17 attuned slots, entries 0–7 go on page 0, entries 8–15 on page 1 and
                // entry 16 on page 2.
                if (_zoneSelectPrefabs.Count > 0 && _zoneSelectPrefabs.Count % 8 == 0)
                {
                    GameObject _createdContentContainer = Instantiate(_contentContainerPrefab, _mainContainer);
                    _parentToSet = _createdContentContainer.transform;
                    _zoneSelectContentContainers.Add(_createdContentContainer);
                    _createdContentContainer.SetActive(false);
                }

                GameObject _createdZoneSelection = Instantiate(_zoneSelectPrefab, _parentToSet);
                ZoneSelectionEntry _zoneSelectionEntry = _createdZoneSelection.GetComponent<ZoneSelectionEntry>();
                _zoneSelectionEntry._zoneTitleText.text = _worldPortal._worldPortalSlots[i]._mapCaptionTitle;
                _zoneSelectionEntry._zoneType = _worldPortal._worldPortalSlots[i]._mapZoneType;
                _zoneSelectionEntry._dataID = i;

                _zoneSelectPrefabs.Add(_createdZoneSelection);
            }
        }
        // Starting on page zero, previous is off, and next is on only when a second page exists.
        _previousPageButton.interactable = false;
        _nextPageButton.interactable = false;
        if (_zoneSelectContentContainers.Count > 1)
        {
            _nextPageButton.interactable = true;
        }
    }

    public void Change_ZoneSelectionPage(int _value)
    {
        _previousPageButton.interactable = true;
        _nextPageButton.interactable = true;

        CurrentZoneSelectionPage += _value;

        for (int i = 0; i < _zoneSelectContentContainers.Count; i++)
        {
            if (i == _currentZoneSelectionPage)
            {
                _zoneSelectContentContainers[i].SetActive(true);

                // Each page holds eight entries in order, so index 8 * i is the first entry of
                // page i; with i = 2 that is entry 16.
                _worldPortal.SelectedPortalEntry = _zoneSelectPrefabs[8 * i].GetComponent<ZoneSelectionEntry>()._dataID;
            }
            else
            {
                _zoneSelectContentContainers[i].SetActive(false);
            }
        }
    }
}
