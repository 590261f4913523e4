/// <summary>
/// States of a party invite: none, inviting, invited, accepted or declined.
/// </summary>
public enum PartyInviteStatus
{
    NULL,
    INVITING,
    INVITED,
    ACCEPTED,
    DECLINED
}
