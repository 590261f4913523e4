/// <summary>
/// Whether a peer is entering or leaving, as ENTER or EXIT.
/// </summary>
public enum PeerEnterType
{
    ENTER,
    EXIT
}
