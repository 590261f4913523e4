/*
 * Objects that run a server-side interaction for a given network identity.
 */
using Mirror;

public interface IInteractable
{
    void Server_InteractObject(NetworkIdentity _netID);
}
