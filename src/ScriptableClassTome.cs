/*
 * Consumable that assigns a base class at a given tier. The use check asks the main player's stats
 * whether the class request is allowed. Using it requires a Safe zone and no existing class. The
 * server applies the class, and the local player's quest trigger advances if the linked quest is
 * active.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "classTome_", menuName = "ScriptableObjects/Item/Consumables/Class Tome", order = 0)]
public class ScriptableClassTome : ScriptableConsumable
{
    [Header("Class Tome Consumable")]
    public ScriptablePlayerBaseClass _scriptableClass = null;
    public int _classTierApply = 0;

    /// <summary>
    /// The check reads the main player's PlayerStats, not those of the passed entity.
    /// </summary>
    public override bool CanUseConsumable(StatusEntity _statusEntity, bool _isButtonPrompt)
    {
        PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        bool _stat = _pStats.Check_RequestForClass(_scriptableClass._className, _classTierApply, _isButtonPrompt);

        if (!_stat)
        {
            return false;
        }

        return true;
    }

    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        // Both zone checks happen before the class check, so an error prompt shows on whichever
        // instance runs this.
        if (_statusEntity._isPlayer._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Can only use in Safe Zone");
            return;
        }

        PlayerStats _pStats = _statusEntity._isPlayer.GetComponent<PlayerStats>();

        if (_pStats._class)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Already assigned to a Class");
            return;
        }

        Apply_ClassTomeConsumable(_pStats);

        // Quest progress only advances on the owning client, and only when this tome's quest is in
        // the player's quest list.
        if (_pStats.isLocalPlayer)
        {
            if (_scriptableQuest)
            {
                if (_pStats.GetComponent<PlayerQuesting>()._scriptableQuests.Contains(_scriptableQuest))
                {
                    _pStats.GetComponent<PlayerQuesting>().Apply_QuestTriggerProgress(_questTriggerTag);
                }
            }
        }
    }

    /// <summary>
    /// A server-only path, and it re-checks the Safe zone against the Player component before
    /// applying the class and tier.
    /// </summary>
    private void Apply_ClassTomeConsumable(PlayerStats _pStats)
    {
        if (!_pStats.isServer)
        {
            return;
        }

        if (_pStats.GetComponent<Player>()._playerZoneType != ZoneType.Safe)
        {
            return;
        }

        _pStats.Apply_RequestClass(_scriptableClass._className, _classTierApply);
    }
}
