/*
 * Shows the death prompt while the main player is DEAD and resets its state when the player is
 * alive or missing. After death, a countdown must run out before anything happens. Then one held
 * item named "Angela's Tear" is used up to replenish the player and restart a longer wait, or else
 * the prompt and release button are enabled. Init_ReleaseSoul asks the server to respawn the
 * player and marks a recall so the prompt stays closed.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class DeathPromptManager : MonoBehaviour
{
    [Header("Death Prompt UI")]
    [SerializeField] private MenuElement _deathPromptElement = null;
    /// <summary>
    /// Default 1.25 s, counted down before each check.
    /// </summary>
    [SerializeField] private float _deathPromptOpenBuffer = 1.25F; //Length that the player has to potentially be saved from death again before locking the prompt.
    [SerializeField] private Button _releaseSoulButton = null;
    private float _currentPromptBuffer = 0F;
    bool _requestedRecall = false;

    private void Update()
    {
        // The prompt's parent object follows the death state every frame, separately from the
        // element's own isEnabled.
        _deathPromptElement.transform.parent.gameObject.SetActive
            (Player._mainPlayer && Player._mainPlayer._currentPlayerCondition == PlayerCondition.DEAD);

        if (!Player._mainPlayer)
        {
            _currentPromptBuffer = _deathPromptOpenBuffer;
            _requestedRecall = false;
            _releaseSoulButton.interactable = false;
            return;
        }

        if (Player._mainPlayer._currentPlayerCondition == PlayerCondition.DEAD)
        {
            Handle_DeathPromptWindow();
            return;
        }

        _requestedRecall = false;

        _deathPromptElement.isEnabled = false;
        _releaseSoulButton.interactable = false;
        _currentPromptBuffer = _deathPromptOpenBuffer;
    }

    private void Handle_DeathPromptWindow()
    {
        if (_currentPromptBuffer > 0)
        {
            _currentPromptBuffer -= Time.deltaTime;
            return;
        }

        _currentPromptBuffer = 0;

        // Only the first matching item is used. One is removed, a replenish command is sent, and
        // the buffer is set to 6.5 s, so the next check waits that long.
        for (int i = 0; i < Player._mainPlayer._pInventory._heldItems.Count; i++)
        {
        //Auto check for Angela's Tear in inv., Use it if it's there, don't auto release
            if (Player._mainPlayer._pInventory._heldItems[i]._itemName == "Angela's Tear")
            {
                Player._mainPlayer._statusEntity.Cmd_ReplenishAll();
                Player._mainPlayer._pInventory.Remove_Item(Player._mainPlayer._pInventory._heldItems[i], 1);
                _currentPromptBuffer = 6.5f;
                return;
            }
        }
        // The prompt element stays closed after a recall request, but the release button still
        // becomes interactable once the buffer has run out.
        _deathPromptElement.isEnabled = _currentPromptBuffer <= 0 && !_requestedRecall;
        _releaseSoulButton.interactable = _currentPromptBuffer <= 0;
    }

    public void Init_ReleaseSoul()
    {
        // Turns off the player controller before asking the server to respawn; the buffer reset
        // and recall flag keep the prompt from reopening until the player is alive again.
        Player._mainPlayer._pMove._playerController.enabled = false;
        Player._mainPlayer.Cmd_Respawn();
        _currentPromptBuffer = _deathPromptOpenBuffer;
        _requestedRecall = true;
    }
}
