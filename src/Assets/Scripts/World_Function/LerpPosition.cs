/*
 * Moves this object between a list of world-space point transforms, either at a fixed speed or by
 * easing, and plays start, loop and end sounds around each move. Start gathers the points and
 * detaches them. Apply_PositionIndex or Next_PositionIndex then picks a target and sets _isMoving.
 * Update steps toward the target every frame, and Arrived_OnPoint clears _isMoving once the object
 * is close enough or the wall ray hits. While _isMoving is true, index requests are ignored; with
 * auto-move on, each arrival lets the next frame advance to the following point.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class LerpPosition : MonoBehaviour
{
    [Header("Lerp Transform")]
    [SerializeField] private float _lerpSpeed = 12.65f;
    [SerializeField] private bool _isSmoothLerp = false,
                                  _autoMove = false,
                                  _switchIndexOnWallCollide = false;
    [Header("Trigger Relation")]
    [SerializeField] private NetTrigger _interactTrigger = null;
    [Header("Position Points")]
    [SerializeField] private int _startingIndex = 0;
    [SerializeField] private bool _collectChildPoints = true;
    [SerializeField] private List<Transform> _positionIndex = new List<Transform>(0);
    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc = null;
    /// <summary>
    /// Every AudioSource under this object; they are muted together each frame when the local
    /// player is buffering, or is the host and this object is in another scene.
    /// </summary>
    private AudioSource[] _audioCache = null;
    [SerializeField] private AudioClip _beginMove, 
                                       _moveLoop, 
                                       _endMove;

    public int CurrentIndex
    {
        get => _currentIndex;
        // Out-of-range values wrap to 0 rather than clamping to the last point, so with three
        // points, setting 3 (or -1) yields 0.
        set
        {
            // max & min
            if (!(value > 0)) { value = 0; } if (value > _positionIndex.Count - 1) { value = 0; };
            _currentIndex = value;
        }
    }

    private NetworkTransformUnreliable _netTransform;
    /// <summary>
    /// True from a move request until arrival; it blocks further index changes but does not stop
    /// the per-frame stepping.
    /// </summary>
    public bool _isMoving;
    private int _currentIndex;

    private void Awake() 
    {
        _netTransform = GetComponent<NetworkTransformUnreliable>();
        _audioCache   = GetComponentsInChildren<AudioSource>();
    }
    private void Start() => Init_ExtractPositionIndex();
    private void Init_ExtractPositionIndex()
    {
        // extract childed points if allowed
        if (_collectChildPoints)
        {
            // Includes grandchildren but not inactive children, and this object itself is skipped
            // below; found points are appended after any already set in the inspector.
            Transform[] _childedPoints = GetComponentsInChildren<Transform>();
            for(int i = 0; i < _childedPoints.Length; i++) if (_childedPoints[i] != transform) _positionIndex.Add(_childedPoints[i]);
        }

        // detach from parent
        for(int i = 0; i < _positionIndex.Count; i++)
        {
            _positionIndex[i].name = string.Format("_lerpPositionPoint{0} ({1})", i, gameObject.name);
            // Unparented so the points stay put in the world instead of travelling with this
            // object toward themselves.
            _positionIndex[i].SetParent(null);
            _positionIndex[i].SetAsLastSibling(); // sort as last sibling
        }

        // place on starting position.
        CurrentIndex = _startingIndex;
    }
    public void Apply_PositionIndex(int _index)
    {
        // A request for the current point, or any request made during a move, is dropped without
        // sound.
        if (_index == _currentIndex) return;
        if (_isMoving) return;

        CurrentIndex = _index;

        if (_aSrc && _aSrc.isActiveAndEnabled)
        {
            _aSrc.PlayOneShot(_beginMove, 0.45f);
            // Play starts the source's assigned clip alongside the one-shot; Arrived_OnPoint stops
            // it.
            _aSrc.Play();
        }

        _isMoving = true;
    }
    public void Next_PositionIndex()
    {
        if (_isMoving) return; // do not change index if moving.

        // Wraps via the setter: from the last point this returns to index 0, so auto-move loops.
        CurrentIndex += 1;

        if (_aSrc)
        {
            _aSrc.PlayOneShot(_beginMove, 0.45f);
            _aSrc.Play();
        }

        _isMoving = true;
    }
    public void Set_LerpSpeed(float _speed) => _lerpSpeed = _speed;
    private void Update()
    {
        // move towards current index point
        Handle_MoveToPosition();
    }
    private void Handle_MoveToPosition()
    {
        // disable audio when appropriate
        bool _disableAsrc = Player._mainPlayer && (Player._mainPlayer._bufferingStatus || Player._mainPlayer.isServer && Player._mainPlayer.gameObject.scene != gameObject.scene);
        for (int i = 0; i < _audioCache.Length; i++) _audioCache[i].mute = _disableAsrc;

        // Client-only copies take their position from the network transform, so only the server or
        // an unnetworked object runs the stepping below.
        if (_netTransform && _netTransform.isClientOnly) return;

        if (!_isSmoothLerp)
        {
            // Steps a fixed _lerpSpeed*deltaTime in units and degrees, e.g. 12.65 at 60 fps is
            // about 0.21 per frame, so the point is reached exactly.
            transform.position = Vector3.MoveTowards(transform.position, _positionIndex[_currentIndex].position, _lerpSpeed * Time.deltaTime);                     // POSITION
            transform.rotation = Quaternion.RotateTowards(transform.rotation, _positionIndex[_currentIndex].rotation, _lerpSpeed * Time.deltaTime);             // ROTATION
        }
        else
        {
            // Covers that fraction of the remaining gap each frame (about 21% at 60 fps), so it
            // slows near the target and never quite lands, hence the looser 0.12 arrival distance.
            transform.position = Vector3.Lerp(transform.position, _positionIndex[_currentIndex].position, _lerpSpeed * Time.deltaTime);                          // POSITION
            transform.rotation = Quaternion.Lerp(transform.rotation, _positionIndex[_currentIndex].rotation, _lerpSpeed * Time.deltaTime);                     // ROTATION
        }

        // disable moving state

        if (_isMoving)
        {
            // stop moving instantly when colliding
            if (_switchIndexOnWallCollide)
            {
                LayerMask _layerMask = LayerMask.GetMask("Ground");
                PhysicsScene _physicsScene = this.gameObject.scene.GetPhysicsScene();

                Vector3 _direction = _positionIndex[_currentIndex].position - transform.position;

                // collision check
                if (_physicsScene.Raycast(transform.position + Vector3.up * 1.35f, _direction, 1.25f, _layerMask))
                    Arrived_OnPoint(_disableAsrc);
            }
            
            // stop moving after arriving at point

            float _distance = Vector3.Distance(transform.position, _positionIndex[_currentIndex].position);

            if (!_isSmoothLerp && _distance <= 0.001f)
                Arrived_OnPoint(_disableAsrc);
            if (_isSmoothLerp && _distance <= 0.12f)
                Arrived_OnPoint(_disableAsrc);
        }
        else
        {
            // Runs only while idle, so auto-move advances one point per arrival.
            if (_autoMove) Next_PositionIndex();
        }
    }
    private void Arrived_OnPoint(bool _disableAsrc)
    {
        // deactivate interact trigger on all clients
        if (_interactTrigger && _interactTrigger.isServer) _interactTrigger.Network_triggerEnabled = false;

        if (_aSrc && _endMove && !_disableAsrc)
        {
            _aSrc.Stop();
            _aSrc.PlayOneShot(_endMove, 0.45f);
        }

        _isMoving = false;
    }
    private void OnCollisionStay(Collision collision)
    {
        if (collision.collider.gameObject.GetComponentInParent<Player>())
        {
            Player _player = collision.gameObject.GetComponentInParent<Player>();

            if (!_player.isLocalPlayer) return;

            _player._pMove._playerController.enabled = false;
            // Puts a touching local player 2.5 units along world +Z from this object's origin,
            // whichever side they touched.
            _player.transform.position = transform.position + Vector3.forward * 2.5f;
            _player._pMove._playerController.enabled = true;
        }
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;

        // draw points
        Transform[] _childedPoints = GetComponentsInChildren<Transform>();

        for (int i = 0; i < _childedPoints.Length; i++)
        {
            // Each transform's matrix makes the unit cube follow its rotation and scale; once
            // Start detaches the points, only this object's own cube is left to draw.
            Gizmos.matrix = _childedPoints[i].localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        }
    }
}
