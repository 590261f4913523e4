using UnityEngine;

// Package that contains all the data important for the Scriptable Trigger Message proper behaviors for all systems.
[System.Serializable] public class TriggerMessage
{
    #region Data Fields

    public string _singleMessage = "";
    public string _incompleteMessage = "";
    public string[] _triggerMessageArray = new string[0];

    public bool _sentMsg            = false;

    #endregion
}
