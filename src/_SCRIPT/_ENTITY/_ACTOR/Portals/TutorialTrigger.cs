/*
 * Shows a tutorial prompt when the local player enters this trigger. The prompt is not shown
 * during a loading screen or while the player is buffering. OnValidate renames the object after
 * its tag so triggers are easy to tell apart in the editor. Awake moves it to the Ignore Raycast
 * layer.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public string _tutorialTag = string.Empty;
    [TextArea(6,6)] public string _tutorialPrompt = string.Empty;
    
    private void OnValidate() => this.name = "TutorialTrigger(" + _tutorialTag + ")";

    private void Awake() => this.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

    private void OnTriggerEnter(Collider other) 
    {
        // GetComponentInParent lets colliders on the player's child objects count as the player.
        if(other.GetComponentInParent<Player>() == null)
            return;

        Player _player = other.GetComponentInParent<Player>();

        if(LoadSceneManager._current._isLoadingScreen == true)
            return;

        if(_player._bufferingStatus == true)
            return;

        if(_player.isLocalPlayer == false)
            return;
        
        TutorialManager._current.Init_TutorialMessage(_tutorialPrompt, _tutorialTag);
    }
}
