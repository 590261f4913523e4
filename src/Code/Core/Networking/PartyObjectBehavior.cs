/*
 * Server-side party record that syncs a leader, an in-instance flag, a member limit and a member
 * list to clients. After a 1.25-second startup delay, each server frame it picks a random leader
 * if none is set and destroys the party once one or fewer members remain. It also drops at most
 * one stale member per frame.
 */
using Mirror;
using UnityEngine;

public class PartyObjectBehavior : NetworkBehaviour
{
    //LEADER PROPERTIES
    [Header("Party Object")]
    [SyncVar]
    public Player _partyLeaderPlayer = null;
    [SyncVar] public bool _inPatternInstance = false;
    [SyncVar] public int _maxPartyLimit = 5;


    //MEMBERS PROPEERTIES
    public readonly SyncList<Player> _syncPartyPeers = new SyncList<Player>();
    bool _beginListIteration = false;
    float _iterationBuffer = 1.25f;
    

    #region | PARTY PEER ITERATION LIST |

    void Update() => Iterate_PartyPeerList();

    /// <summary>
    /// ServerCallback makes this body run only while the server is active; on clients the call
    /// returns at once.
    /// </summary>
    [ServerCallback]
    void Iterate_PartyPeerList()
    {
            //DECREASE BUFFER
            _beginListIteration = _iterationBuffer <= 0;
            if (_iterationBuffer > 0) { _iterationBuffer -= Time.deltaTime; }
            else { _iterationBuffer = 0; }



            //WAIT UNTIL BUFFER RUNS OUT
            if (!_beginListIteration) { return; }


            //RESELECT NEW LEADER IF NO LEADER FOUND
            if (_partyLeaderPlayer == null)
            {
                if (_syncPartyPeers.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so any index from 0 to
                    // Count-1 can be picked.
                    _partyLeaderPlayer = (_syncPartyPeers[Random.Range(0, _syncPartyPeers.Count)]);
                }
            }


            // This runs after leader selection, so a party with one member gets that member as
            // leader and is then unspawned and destroyed in the same frame.
            if (_syncPartyPeers.Count <= 1) { NetworkServer.UnSpawn(gameObject); Destroy(gameObject); return; }

            //IF PLAYER IS NULLIFIED OR STAY 1 OR LESS, CLOSE PARTY
            for (int _i = 0; _i < _syncPartyPeers.Count; _i++)
            {
                if (_syncPartyPeers[_i] == null)
                {
                    // Returning right after RemoveAt avoids skipping the entry shifted into index
                    // _i; further stale members are removed on later frames.
                    _syncPartyPeers.RemoveAt(_i); return;
                }


                // A member whose _partyObject points to another party, or to none, is treated as
                // having left.
                if (_syncPartyPeers[_i]._partyObject != this)
                { _syncPartyPeers.RemoveAt(_i); return; }
            }
    }

    #endregion

    #region Weaver
    protected NetworkBehaviourSyncVar ____partyLeaderPlayerNetId;
    public Player Network_partyLeaderPlayer { get => GetSyncVarNetworkBehaviour(____partyLeaderPlayerNetId, ref _partyLeaderPlayer); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _partyLeaderPlayer, 1UL, null, ref ____partyLeaderPlayerNetId); }
    public bool Network_inPatternInstance { get => _inPatternInstance; set => GeneratedSyncVarSetter(value, ref _inPatternInstance, 2UL, null); }
    #endregion
}
