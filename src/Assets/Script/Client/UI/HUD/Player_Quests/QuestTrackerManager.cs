/*
 * Singleton that runs the on-screen quest tracker. It lazily caches the main player's questing and
 * sound components, shows the tracker only when it has elements and neither the tab menu nor
 * _hideTracker hides it, and fades a short quest note. Refresh_ProgressElements destroys every
 * existing element and, after half a second, spawns one per quest progress entry. Init_QuestNote
 * relies on the sound component, which is cached only after Update has found the main player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestTrackerManager : MonoBehaviour
{
  [Header("Quest Tracker Manager")]
  [SerializeField] private CanvasGroup _canvasGroup;
  [SerializeField] private CanvasGroup _questNote;
  [SerializeField] private Text _questNoteText;
  [SerializeField] private GameObject _questTrackPrefab;
  [SerializeField] private Transform _questTrackContainer;
  public List<QuestTrackElement> _questTrackElements = new List<QuestTrackElement>();
  public bool _hideTracker = false;
  public bool _refreshingElements = false;
  private float _questNoteBuffer = 0;

  // Component Manager
  private Player _mainPlayer;
  private PlayerQuesting _pQuest;
  private PlayerSound _pSound;
  public static QuestTrackerManager _current;
  private void Awake() 
  {
    _current = this;
  }
  private void Update() 
  {
    // Each branch does one caching step: the player is found on one frame and its components are
    // fetched from the next. The handlers therefore never run without _mainPlayer.
    if(!_mainPlayer) 
    {
      _mainPlayer = Player._mainPlayer;
    } 
    else 
    {
      if(!_pQuest) 
      {
        _pQuest = _mainPlayer.GetComponent<PlayerQuesting>();
      }
      if(!_pSound) 
      {
        _pSound = _mainPlayer.GetComponent<PlayerSound>();
      }
      Handle_TrackerVisibility();
      Handle_QuestNoteMessageBuffer();
    }
  }
  private void Handle_QuestNoteMessageBuffer() 
  {
    // The buffer counts down in seconds, and the note fades once it reaches zero. The 1.95 set by
    // Init_QuestNote gives about two seconds at full alpha before fading.
    if(_questNoteBuffer > 0) 
    {
      _questNoteBuffer -= Time.deltaTime;
    }
    if(_questNoteBuffer <= 0) 
    {
      _questNote.alpha = Mathf.Lerp(_questNote.alpha, 0, 13.5f * Time.deltaTime);
      _questNoteBuffer = 0;
    }
  }
  private void Handle_TrackerVisibility() 
  {
    if(_hideTracker || TabMenu._current._isOpen) 
    {
      _canvasGroup.alpha = 0f;
      return;
    }
    if(_questTrackElements.Count > 0) 
    {
      _canvasGroup.alpha = 1f;
    } 
    else 
    {
      _canvasGroup.alpha = 0f;
    }
  }
  public void Refresh_ProgressElements() 
  {
    ClearAll_QuestTrackElements();
    Create_QuestTrackElements();
  }
  private void Create_QuestTrackElements() 
  {
    // Stopping pending coroutines first means a second refresh during the half-second wait cancels
    // the earlier spawn, so the list is not filled twice.
    base.StopAllCoroutines(); 
    base.StartCoroutine(Create_Elements());
  }
  private void ClearAll_QuestTrackElements() 
  {
    for(int i = 0; i < _questTrackElements.Count; i ++) 
    {
      Destroy(_questTrackElements[i].gameObject);
    }
    _questTrackElements.Clear();
  }
  private IEnumerator Create_Elements() 
  {
    _refreshingElements = true;
    yield return new WaitForSeconds(0.5f);
    for(int i = 0; i < _pQuest._questProgressData.Count; i++) 
    {
      GameObject _newQuestTrackElement = Instantiate(_questTrackPrefab, transform.position, Quaternion.identity);
      _newQuestTrackElement.transform.SetParent(_questTrackContainer);
      _newQuestTrackElement.transform.position = Vector3.zero;
      _newQuestTrackElement.transform.localScale = Vector3.one;
      QuestTrackElement _trackingElement = _newQuestTrackElement.GetComponent<QuestTrackElement>();
      _trackingElement._scriptQuest = _pQuest._scriptableQuests[i];
      _trackingElement._questIndex = i;
      _questTrackElements.Add(_trackingElement);
    }
    _refreshingElements = false;
  }
  public void Init_QuestNote(string _questNoteString) 
  {
    _pSound._aSrcPlayerUI.PlayOneShot(_pSound._questProgressTick);
    _questNoteText.text = string.Format("{0}", _questNoteString) ?? "";
    _questNote.alpha = 1f;
    _questNoteBuffer = 1.95f;
  }
}
