/*
 * Each frame, decides whether the tag object is shown and eases its scale toward one of two target
 * sizes. The tag is hidden when the nickname text is empty or still reads its placeholder, when
 * tagging is switched off, while a dialog is open, or when the host player is in another scene.
 * Otherwise, visibility follows the distance from the main player and size follows the distance
 * from the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameTagElement : MonoBehaviour
{
  [Header("In-Game Nametag Element")]
  public Text _nicknameText;

  public GameObject _nameTagObject;
  [SerializeField] private Transform _nameTagScaleObject;
  [SerializeField] private float _distanceToShowTag = 50.95f;
  [SerializeField] private float _distanceToScaleTag = 30.5f;
  [SerializeField] private bool _distanceDisableNameTag = true;
  public bool _enableNameTag = true;

  private void Update() 
  {
    if(!Player._mainPlayer) 
      return;
    if(_nicknameText.text == string.Empty || _nicknameText.text == "Entity Nametag") 
    {
      _nameTagObject.SetActive(false);
      return;
    }
    if(!_enableNameTag) 
    {
      _nameTagObject.SetActive(false);
      return;
    }
    if(DialogManager._current._isDialogEnabled) 
    {
      _nameTagObject.SetActive(false);
      return;
    }
    if(Player._mainPlayer && Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != base.gameObject.scene) 
    {
      _nameTagObject.SetActive(false);
      return;
    }
    float _playerDistance = Vector3.Distance(base.transform.position, Player._mainPlayer.transform.position);
    float _cameraDistance = Vector3.Distance(base.transform.position, CameraFunction._current._mainCamera.transform.position);
    // This is recomputed every frame, so the serialized starting value is always overwritten. With
    // the default 50.95, a player 51 units away hides the tag.
    _distanceDisableNameTag = _playerDistance > _distanceToShowTag;
    if(!_distanceDisableNameTag) 
    {
      _nameTagObject.SetActive(true);
      _nameTagObject.layer = LayerMask.NameToLayer("UI");
    }
    else 
    {
      _nameTagObject.SetActive(false);
    }
    if(_cameraDistance > _distanceToScaleTag) 
    {
      _nameTagScaleObject.localScale = Vector3.Lerp(_nameTagScaleObject.localScale, new Vector3(0.0205f, 0.0135f, 1f), 8.5f * Time.deltaTime);
    }
    else 
    {
      _nameTagScaleObject.localScale = Vector3.Lerp(_nameTagScaleObject.localScale, new Vector3(0.0115f, 0.0065f, 1f), 8.5f * Time.deltaTime);
    }
  }
}
