/*
 * Serializable inspector grouping of one pattern instance: its networked objects, teleporters and
 * local objects, plus the container object, a hidden tag, and the spawn and respawn points used
 * for players.
 */
using Mirror;
using UnityEngine;


[System.Serializable]
public class InstancePattern
{
    #region | INSTANCE PATTERN OBJ ARRAY |

    [Space]
    public NetworkIdentity[] _netObjects;
    public Teleporter[] _teleporters;
    public PatternInstanceObject[] _localObjects;

    #endregion



    #region | PLAYER REQUIRED REFERENCE |
    
        [HideInInspector] public string _patternTag = string.Empty;
        public GameObject _patternContainerObject = null;


        // PLAYER ONLY PROPERTIES
        [Space] public SpawnPoint _setSpawnPoint = null;
        public SpawnPoint _setRespawnPoint = null;
        

    #endregion
}
