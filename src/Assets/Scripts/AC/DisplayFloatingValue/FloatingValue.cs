/*
 * Shows a pooled floating combat number that rises, drifts sideways, falls back and returns itself
 * to the pool. OnEnable resets every timer and offset, then each frame Update turns _value into
 * text, applies the sideways drift, runs the rise, fall and shrink timers, and eases toward a
 * followed object. The movements act on the child _setNumberContainer, while the root follows the
 * target, so the two offsets add up.
 */
using UnityEngine;
using TMPro;

public class FloatingValue : MonoBehaviour
{
    public int _value = 0;
    public float _returnToPoolTime = 0;
    public float _displayTimer = 0;
    float _floatTextGravity = 0;

    [SerializeField] float _returnToPoolTimeSet = 1.25f;
    [SerializeField] float _displayTimerSet = 0.45f;
    public float _speedTimeSet = 0.35f;

    [Header("Transforms")]
    [SerializeField] Transform _setNumberContainer = null;
    public Transform _setFollowObject = null;
    public LerpScale _lerpScaler = null;

    [Header("Speed Values")]
    public float _floatTextSpeed = 4.5f;
    public float _speedTime = 0;

    [Header("Float Value Display")]
    public TextMeshPro _textMesh = null;
    public GameObject _floatValueBackdropObject = null;
    public TMP_ColorGradient[] _floatGradients = new TMP_ColorGradient[3];

    [Header("Sine Rotation")]
    [SerializeField] float _sineRotationRadius = 2.5f;
    [SerializeField] float _sineOriginRadius = 0.45f;
    [SerializeField] float _sineRotationSpeed = 0.95f;
    float _currentSineRotationSpeed;

    [Header("Audio")]
    [SerializeField] AudioSource _aSrc_expPickup = null;

    public int _dirNum = 1;
    [SerializeField] float _upwardsSpeed = 15.65f;
    bool _playExpGainSound = false;

    void Awake ()
    {
        _lerpScaler = GetComponentInChildren<LerpScale>();
        _textMesh = GetComponentInChildren<TextMeshPro>();
    }

    void OnEnable ()
    {
        Reset_FloatValueParams();
    }

    /// <summary>
    /// Must run before the first Update of each pooled use, since all timers count down from these
    /// values.
    /// </summary>
    public void Reset_FloatValueParams ()
    {
         _speedTime = _speedTimeSet;
        _floatTextGravity = 0;
        _playExpGainSound = false;
        _returnToPoolTime = _returnToPoolTimeSet;
        _displayTimer = _displayTimerSet;
        // Clears the offset that the previous use's drift and fall left on the container.
        _setNumberContainer.transform.localPosition = Vector3.one;
        // The drift duration copies whatever Update_DisplayText last wrote into _sineRotationSpeed
        // (16, or 0 for experience text), so only the first use after loading starts from the
        // serialized 0.95.
        _currentSineRotationSpeed = _sineRotationSpeed;
        _lerpScaler.setScale = Vector3.one * 4.15f;
        _sineRotationRadius = _sineOriginRadius;
        // With _dirNum 1 the factor falls between 1 and 1.75, so a 0.45 origin radius gives 0.45
        // to 0.7875.
        _sineRotationRadius *= Random.Range(_dirNum, 1.75f * _dirNum);
   }

    void Update ()
    {
        Update_DisplayText();
        Update_SineRotation();
        Update_FloatTimerAndMovement();
        Update_FollowHeadPosition();
    }

    void Update_DisplayText ()
    {
        _floatValueBackdropObject.SetActive(_textMesh.colorGradientPreset == _floatGradients[3]);
        // Zero and the negative values below replace the number with a status word; other values
        // keep the digits.
        _textMesh.text = string.Format("{0}", _value);

        //NOTE: Reference the 'Enum_GameplayConstants' @DisplayFloatingValue for - EX:
        //switch case(e.g, -1 = Shattered, -2 = Blocked)
        switch (_value)
        {
            case 0:
                _textMesh.text = "Miss";
                break;

            case -1:
                _textMesh.text = "Shattered";
                break;

            case -2:
                _textMesh.text = "Blocked";
                break;

            case -3:
                _textMesh.text = "Critical!";
                break;

            case -4:
                _textMesh.text = "Miss";
                break;

            case -5:
                _textMesh.text = "Absorb";
                break;

            case -6:
                _textMesh.text = "Parry";
                break;
        }


        //? Experience/TextGradients[4] - > Exp Gain
        if (_textMesh.colorGradientPreset == _floatGradients[4])
        {
            // The flag, cleared on each reset, limits the pickup sound to one play per use, though
            // this runs every frame.
            if (_playExpGainSound == false)
            {
                _aSrc_expPickup.Play();
                _playExpGainSound = true;
            }

            _textMesh.text = string.Format("               +{0} EXP", _value);
            _sineRotationSpeed = 0;
            // Zeroing gravity every frame leaves only one frame's fall each update, so experience
            // text barely sinks.
            _floatTextGravity = 0;
        }
        else _sineRotationSpeed = 16;
    }

    void Update_SineRotation ()
    {
        // Despite the names, this is a straight leftward slide for as long as the countdown stays
        // positive.
        if (_currentSineRotationSpeed > 0)
              _currentSineRotationSpeed -= Time.deltaTime;

         else return;

         _setNumberContainer.Translate(_sineRotationRadius * _sineRotationSpeed * Time.deltaTime * Vector3.left, Space.Self);
    }

    void Update_FloatTimerAndMovement ()
    {
        //NOTE: _returnToPoolTime is meant to calculate the actual lifetime of 'this' object -> has to be in decimal seconds for units, intervals, etc...
        if (_returnToPoolTime > 0)
              _returnToPoolTime -= Time.deltaTime;
        else
            PoolManager._current.Init_ReturnObjectToContainer(gameObject);

        //NOTE: _displayTimer is the actual amount of decimal seconds the displayed float value shows in the UI -> has to be in decimal seconds for units, intervals, etc...
        if (_displayTimer <= 0) 
              _lerpScaler.setScale = new Vector3(0, 12.5f, 12.5f);
        else _displayTimer -= Time.deltaTime;

        // The rise speed scales with the remaining _speedTime, so it eases out over about 0.35
        // seconds.
        if (_speedTime > 0)
        {
              _setNumberContainer.Translate(_speedTime * _upwardsSpeed * Time.deltaTime * Vector3.up, Space.Self);
             _speedTime -= Time.deltaTime;
        }
        else _floatTextGravity += Time.deltaTime * 4.65f;

        // Gravity grows by 7.65 per second, or 12.3 per second once the rise has ended, so the
        // fall speeds up.
        _floatTextGravity += Time.deltaTime * 7.65f;
        _setNumberContainer.Translate(_floatTextGravity * Time.deltaTime * Vector3.down, Space.Self);
    }

    //NOTE: Float text is a child, so only the position will reset
    void Update_FollowHeadPosition ()
    {
        if (!_setFollowObject) return;

        Vector3 PositionToMove = _setFollowObject.position;
        PositionToMove.y = _setFollowObject.position.y + 0.85f;
        // At 60 frames per second the blend is about 0.13, so each frame closes roughly 13% of the
        // gap to 0.85 units above the target.
        transform.position = Vector3.Lerp(transform.position, PositionToMove, 7.95f * Time.deltaTime);
    }
}
