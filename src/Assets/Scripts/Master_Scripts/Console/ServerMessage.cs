/*
 * Mirror network message carrying one text line, shown in chat as [SERVER].
 */
using Mirror;

public struct ServerMessage : NetworkMessage
{
    public string servMsg;
}
