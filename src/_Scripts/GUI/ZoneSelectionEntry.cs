using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZoneSelectionEntry : MonoBehaviour
{
    public ZoneType _zoneType = ZoneType.Field;
    [SerializeField] private Sprite _fieldZoneIcon = null;
    [SerializeField] private Sprite _dungeonZoneIcon = null;
    [SerializeField] private Sprite _arenaZoneIcon = null;
    [SerializeField] private Sprite _safeZoneIcon = null;
    
    [Space(5)]
    public Text _zoneTitleText = null;
    public Image _zoneIcon = null;
    public GameObject _zoneSelector = null;

    [Space(5)]
    public bool _isSelected = false;
    public int _dataID = 0;

    private void Awake()
    {
        _zoneSelector.SetActive(false);
    }

    private void Update()
    {
        _zoneSelector.SetActive(_isSelected);

        switch (_zoneType)
        {
            case ZoneType.Field     :
                _zoneIcon.sprite = _fieldZoneIcon;
                break;

            case ZoneType.Dungeon   :
                _zoneIcon.sprite = _dungeonZoneIcon;
                break;

            case ZoneType.Arena     :
                _zoneIcon.sprite = _arenaZoneIcon;
                break;

            case ZoneType.Safe      :
                _zoneIcon.sprite = _safeZoneIcon;
                break;
        }
    }

    public void Select_Entry()
    {
        // This is the only time where I think its acceptable to use a public NetworkVar in a non-NetworkBehaviour script.
        // Pass in ID to this class to be passed into the portal and used in the library method call _worldPortal.
        ZoneSelectionManager._current._worldPortal.SelectedPortalEntry = _dataID;
    }

}
