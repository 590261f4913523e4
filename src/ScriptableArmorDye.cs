/*
 * Consumable that dyes every armor slot of the using player at once.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "dyeConsumable_", menuName = "ScriptableObjects/Item/Consumables/Armor Dye", order = 1)]
public class ScriptableArmorDye : ScriptableConsumable
{
    [Header("Scriptable Armor Dye")]
    public ColorAdjustShader_Profile _dyeParams = new ColorAdjustShader_Profile()
    {
        _hue = 0f,
        _saturation = 1f,
        _brightness = 0f,
        _contrast = 1f
    };

    #region Virtual Functions
    /// <summary>
    /// Finds this asset's index in the game's armor dye list. It refuses only when the helm already
    /// uses that index and the call is a button prompt, and only the helm slot is compared. A dye
    /// that is missing from the list is always usable.
    /// </summary>
    public override bool CanUseConsumable(StatusEntity _statusEntity, bool _isButtonPrompt)
    {
        PlayerVisual _pVisual = _statusEntity.GetComponent<PlayerVisual>();
        PlayerAppearanceStruct _pAppStruct = _pVisual._playerAppearanceStruct;

        for (int i = 0; i < GameManager._current._statLogics._armorDyes.Length; ++i)
        {
            if (GameManager._current._statLogics._armorDyes[i] == this)
            {
                if (_pAppStruct._helmDyeIndex == i && _isButtonPrompt)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Already Using This Dye");
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Only the server writes the change. If this dye is not in the list, no index is set and the
    /// appearance is written back unchanged.
    /// </summary>
    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        if (!_statusEntity.isServer)
        {
            return;
        }

        PlayerVisual _pVisual = _statusEntity.GetComponent<PlayerVisual>();
        PlayerAppearanceStruct _pAppStruct = _pVisual._playerAppearanceStruct;

        for (int i = 0; i < GameManager._current._statLogics._armorDyes.Length; ++i)
        {
            if (GameManager._current._statLogics._armorDyes[i] == this)
            {
                // The same index goes to helm, cape, chest and legs. For example, a dye at index 3
                // sets all four to 3.
                _pAppStruct._helmDyeIndex = i;
                _pAppStruct._capeDyeIndex = i;
                _pAppStruct._chestDyeIndex = i;
                _pAppStruct._legsDyeIndex = i;

                break;
            }
        }

        // The value is assigned back through the networked property so the dirty bit is set and
        // clients receive the new appearance.
        _pVisual.Network_playerAppearanceStruct = _pAppStruct;
    }
    #endregion
}
