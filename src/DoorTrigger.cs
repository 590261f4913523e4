/*
 * Opens and closes a door by moving a LerpPosition target between two position indexes. The server
 * sets the synced _isOpen flag, and every instance polls it in Update: open maps to index 1 and
 * closed to index 0. When the target's index differs, a coroutine waits _timeBeforeIndexSet
 * seconds and then applies the index. The _initIndexSwitch flag allows only one pending switch at
 * a time. If _isOpen flips during the wait, the old index is still applied, and the next frame
 * schedules the reverse switch.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class DoorTrigger : NetworkBehaviour
{
    [Header("Door Trigger Parameters")]
    [SerializeField] private LerpPosition _doorLerpPosition = null;
    [SerializeField] private float _timeBeforeIndexSet = 0.8f;
    [SyncVar] public bool _isOpen = false;

    private bool _initIndexSwitch = false;

    #region Network Events

    /// <summary>
    /// Ignored unless running on the server; the change reaches clients through the SyncVar.
    /// </summary>
    [ServerCallback]
    public void Server_OpenDoor()
    {
        _isOpen = true;
    }

    [ServerCallback]
    public void Server_CloseDoor()
    {
        _isOpen = false;
    }
    #endregion

    /// <summary>
    /// Renames the object after its target so the hierarchy shows which door each trigger drives.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();
        if (_doorLerpPosition)
        {
            name = "_doorTrigger (" + _doorLerpPosition.gameObject.name + ")";
        }
        else
        {
            name = "_doorTrigger (No Lerp Position Object Assigned)";
        }
    }

    void Update()
    {
        Handle_DoorLerpPosition();
    }

    void Handle_DoorLerpPosition()
    {
        if (!_doorLerpPosition) return;
        // Checked every frame, so a client that joins late still ends at the right index.
        if (_isOpen)
        {
            if (_doorLerpPosition.CurrentIndex != 1)
            {
                StartCoroutine(Init_DoorIndex(1));
            }                
            return;
        }

        if (_doorLerpPosition.CurrentIndex != 0)
        {
            StartCoroutine(Init_DoorIndex(0));
        }            
    }

    IEnumerator Init_DoorIndex(int _i)
    {
        // Update starts a coroutine each frame while indexes differ, and this guard makes the
        // extra ones exit at once.
        if (_initIndexSwitch)
        {
            yield break;
        }

        _initIndexSwitch = true;
        yield return new WaitForSeconds(_timeBeforeIndexSet);

        _doorLerpPosition.Apply_PositionIndex(_i);
        _initIndexSwitch = false;            
    }
}
