// Stand-in for Mirror's attributes, message structs and small components (NetworkTime, transports, NetworkTransform, NetworkAnimator).
using System;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// Mirror's weaver rewrites methods marked with these into network calls and active checks.
    /// Here they are plain markers: a Command or ClientRpc method runs as an ordinary local call,
    /// and Server or Client methods run whatever is active.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; public bool includeOwner = true; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SceneAttribute : Attribute { }

    public interface NetworkMessage { }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    public struct ReadyMessage : NetworkMessage { }
    public struct NotReadyMessage : NetworkMessage { }
    public struct AddPlayerMessage : NetworkMessage { }
    public struct TimeSnapshotMessage : NetworkMessage { }
    public struct ObjectSpawnStartedMessage : NetworkMessage { }
    public struct ObjectSpawnFinishedMessage : NetworkMessage { }
    public struct SceneMessage : NetworkMessage { public string sceneName; public SceneOperation sceneOperation; public bool customHandling; }
    public struct CommandMessage : NetworkMessage { public uint netId; public byte componentIndex; public ushort functionHash; public ArraySegment<byte> payload; }
    public struct RpcMessage : NetworkMessage { public uint netId; public byte componentIndex; public ushort functionHash; public ArraySegment<byte> payload; }
    public struct SpawnMessage : NetworkMessage
    {
        public uint netId; public bool isLocalPlayer; public bool isOwner; public ulong sceneId; public uint assetId;
        public Vector3 position; public Quaternion rotation; public Vector3 scale; public ArraySegment<byte> payload;
    }
    public struct ChangeOwnerMessage : NetworkMessage { public uint netId; public bool isOwner; public bool isLocalPlayer; }
    public struct ObjectDestroyMessage : NetworkMessage { public uint netId; }
    public struct ObjectHideMessage : NetworkMessage { public uint netId; }
    public struct EntityStateMessage : NetworkMessage { public uint netId; public ArraySegment<byte> payload; }
    public struct NetworkPingMessage : NetworkMessage { public double localTime; }
    public struct NetworkPongMessage : NetworkMessage { public double localTime; }

    // A NetworkBehaviour SyncVar as it travels: the object's netId and the component's index on it.
    public struct NetworkBehaviourSyncVar : IEquatable<NetworkBehaviourSyncVar>
    {
        public uint netId;
        public byte componentIndex;
        public NetworkBehaviourSyncVar(uint netId, int componentIndex) { this.netId = netId; this.componentIndex = (byte)componentIndex; }
        public bool Equals(NetworkBehaviourSyncVar o) => netId == o.netId && componentIndex == o.componentIndex;
    }

    public static class NetworkTime
    {
        // in one process there is no round trip
        public static double rtt => 0;
    }

    public class Transport : MonoBehaviour { public static Transport active; }
    public class TelepathyTransport : Transport { public ushort port = 7777; }

    public class NetworkTransformBase : NetworkBehaviour { }
    public class NetworkTransformUnreliable : NetworkTransformBase
    {
        [ClientRpc] public void RpcTeleport(Vector3 destination) => transform.position = destination;
        [ClientRpc] public void RpcTeleport(Vector3 destination, Quaternion rotation) { transform.position = destination; transform.rotation = rotation; }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        /// <summary>
        /// Only this object's Animator gets the trigger; Mirror's NetworkAnimator also sends it to
        /// the other peers.
        /// </summary>
        public void SetTrigger(string triggerName)
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null) animator.SetTrigger(triggerName);
        }
    }
}
