/*
 * Shows a text entry to the local player when a player trigger collider enters this sphere.
 * Activations are spaced by a 1.25-second cooldown, and there is an option to fire only once.
 * Awake forces the collider into trigger mode on the Ignore Raycast layer, and Update counts the
 * cooldown down.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class LexiconTrigger : MonoBehaviour
{
    [TextArea(4, 10)]
    [SerializeField] private string _lexiconInfo = "There is nothing of interest here.";
    [SerializeField] private bool _onlyTriggerOnce = false;

    private bool _wasTriggered;
    private float _currentBuffer;
    private readonly float _triggerBuffer = 1.25f;

    private void Awake()
    {
        GetComponent<SphereCollider>().isTrigger = true;
        this.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }
    private void Update()
    {
        if (_currentBuffer > 0) _currentBuffer -= Time.deltaTime;
        // Clamps the final overshoot so the cooldown ends exactly at 0.
        if (_currentBuffer < 0) _currentBuffer = 0f;
    }
    private void OnTriggerEnter(Collider other)
    {
        if (_currentBuffer > 0) return;

        if (_wasTriggered && _onlyTriggerOnce) return;

        if (other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider") )
        {
            PlayerLexicon _playerLexicon = other.gameObject.GetComponentInParent<PlayerLexicon>();

            if (_playerLexicon.isLocalPlayer) _playerLexicon.Apply_LexiconInfo(_lexiconInfo);

            // Set for any player who enters, so a remote player also starts the cooldown and uses
            // up a once-only trigger.
            _wasTriggered = true;
            _currentBuffer = _triggerBuffer;
        }
    }
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon( transform.position, "_lexiconIco", false);
    }
}
