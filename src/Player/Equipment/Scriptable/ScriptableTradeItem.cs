using UnityEngine;

[CreateAssetMenu(fileName = "TRADEITEM_", menuName = "ScriptableObjects/Item/Trade Item", order = 1)]
public class ScriptableTradeItem : ScriptableItem 
{
    // Package that contains all the data important for the Scriptable Trade Item proper behaviors for all systems.

    #region Data Fields

    #endregion
    #region Core

    #endregion
    #region Internal

    #endregion

}
