/*
 * Abstract base for usable items. Subclasses implement the use check and the effect. Validation
 * forces the item type to CONSUMABLE.
 */
using UnityEngine;

public abstract class ScriptableConsumable : ScriptableItem
{
    public ScriptablePlayerBaseClass _baseClassRequirement;

    [Header("Scriptable Consumable")]
    public int _levelRequirement = 0;

    [Space]
    public float _consumableCooldown = 1.5f;
    public bool _useOnlyInTown = false;

    [Header("Consumable Object Spawn")]
    public GameObject _consumableObject = null;

    /// <summary>
    /// The second argument marks a player-initiated prompt. The implementations shown use it to
    /// decide whether to show an error message.
    /// </summary>
    public abstract bool CanUseConsumable(StatusEntity _statusEntity, bool _isButtonPrompt);

    public abstract void Use_Consumable(StatusEntity _statusEntity);

    #region ScriptableObject Functions
    private void OnValidate()
    {
        _itemType = ItemType.CONSUMABLE;
    }
    #endregion
}
