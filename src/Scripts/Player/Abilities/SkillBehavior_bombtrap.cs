/*
 * Drops a bomb that falls to the ground, arms after _timeForBombSet, and explodes either when a
 * valid target stays inside its trigger or when End_SkillBehavior runs, which Init_SkillBehavior
 * schedules for 6 seconds after placement. Init_BombExplosion is the single explosion path: it
 * sets _setToExplode, swaps the bomb faces, waits, enables the explosion object, then destroys the
 * bomb. While _setToExplode is true, Update_SkillBehavior grows the bomb and raises its material
 * saturation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DevZone;

public class SkillBehavior_bombtrap : SkillObjectBehavior
{
    [Header("Bomb Trap Skill")]
    [SerializeField] private GameObject _bombVisual = null;
    [SerializeField] private GameObject _bombFaceInit = null;
    [SerializeField] private GameObject _bombFacePreExplode = null;
    [SerializeField] private LerpScale _bombLerpScale = null;
    [SerializeField] private float _timeForBombSet = 0.8f;
    [SerializeField] private float _setGravityAdd = 45.5f;
    [SerializeField] private float _groundDetection = 1.5f;

    [Space]
    [SerializeField] private GameObject _bombExplosionObject = null;
    [SerializeField] private float _timeBeforeExplosion = 0.35f;

    //  Private components.
    private PlayerVisual _pVisual;
    /// <summary>
    /// Current fall speed; it grows by _setGravityAdd per second while airborne and is never reset
    /// here.
    /// </summary>
    private float _gravityAdd = 0;

    private bool _isBombDiscovered = false;
    private bool _isBombSet = false;
    private bool _isGrounded;
    private bool _setToExplode = false;

    public override void End_SkillBehavior()
    {
        // Covers the scheduled 6 s call arriving after a trigger has already started the
        // explosion, so the explosion runs once.
        if (_setToExplode) { return; }
        StartCoroutine(Init_BombExplosion());
    }

    public override void Init_SkillBehavior()
    {
        StartCoroutine(Init_BombSet());
        // Fallback detonation: a bomb that is never triggered still explodes 6 s after placement,
        // armed or not.
        Invoke("End_SkillBehavior", 6f);
    }

    IEnumerator Init_BombSet()
    {
        yield return new WaitForSeconds(_timeForBombSet);
        _isBombSet = true;
    }

    public override void Update_SkillBehavior()
    {
        if (!_skillObject._parentPlayer) { return; }

        _pVisual = _skillObject._parentPlayer.GetComponent<PlayerVisual>();

        //  Do gravity.
        LayerMask _groundLayer = LayerMask.GetMask("Ground");

        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        // Grounded means Ground lies within _groundDetection below the bomb; otherwise the fall
        // speed rises by 45.5 units/s every second, giving about 45.5 units/s after one second of
        // falling.
        _isGrounded = _physicsScene.Raycast(transform.position, Vector3.down, _groundDetection, _groundLayer);

        if (!_isGrounded)
        {
            _gravityAdd += _setGravityAdd * Time.deltaTime;
            transform.position += _gravityAdd * Time.deltaTime * Vector3.down;
        }

        if (_setToExplode)
        {
            MeshRenderer _meshRend = _bombVisual.GetComponent<MeshRenderer>();
            // Reading .material gives this renderer its own material instance, so the saturation
            // change affects only this bomb.
            Material _mat = _meshRend.material;

            _bombLerpScale.setScale = Vector3.one * 6.5f;
            // Each frame moves saturation 9.5·deltaTime of the remaining gap toward 2, about 16%
            // per frame at 60 fps.
            _mat.SetFloat("_Saturation", Mathf.Lerp(_mat.GetFloat("_Saturation"), 2, 9.5f * Time.deltaTime));
        }
    }
    private void OnTriggerStay(Collider other)
    {
        //  Skill needs to be set before we can detect enemies.
        if (_isBombDiscovered) { return; }
        if (!_isBombSet) { return; }

        //  Only arm bomb if we have found an entity.
        if (!other.gameObject.GetComponentInParent<StatusEntity>()) { return; }
        // Dead entities do not set the bomb off.
        if (!(other.gameObject.GetComponentInParent<StatusEntity>()._currentHealth > 0)) { return; }

        //	Only trap Player with PVP state enabled
        Player _pInstance = other.gameObject.GetComponentInParent<Player>();
        // Players are skipped when they are in another map instance, in PVE condition, in the
        // owner's party, or are the owner; non-player entities pass these checks.
        if (_pInstance && _pInstance.Network_playerMapInstance != _skillObject._parentPlayer.Network_playerMapInstance) { return; }
        if (_pInstance && _pInstance.GetComponent<PlayerPvp>()._currentVersusCondition == VersusCondition.PVE) { return; }
        if (_pInstance && _pInstance.Network_partyObject && _pInstance.Network_partyObject == _skillObject._parentPlayer.Network_partyObject) { return; }
        if (_pInstance == _skillObject._parentPlayer) { return; }

        CreepBehavior _cBehavior = other.gameObject.GetComponent<CreepBehavior>();
        // Creeps whose base creep is not ACTIVE are ignored; the CreepBehavior lookup covers only
        // the collider's own object.
        if (_cBehavior && _cBehavior._baseCreep && _cBehavior._baseCreep._currentCreepCondition != CreepCondition.ACTIVE) { return; }

        StartCoroutine(Init_BombExplosion());
        // The coroutine has already run up to its first wait, so _setToExplode is set by this
        // point as well.
        _isBombDiscovered = true;
    }

    IEnumerator Init_BombExplosion()
    {
        _setToExplode = true;

        _bombFaceInit.SetActive(false);
        _bombFacePreExplode.SetActive(true);

        // The explosion's CombatCollider gets the owning player's object as its _parentObject;
        // with no owner left, the bomb is destroyed without exploding.
        CombatCollider _cc = _bombExplosionObject.GetComponentInChildren<CombatCollider>();

        if (!_skillObject._parentPlayer)
        {
            Destroy(this.gameObject);
            yield break;
        }

        _cc._parentObject = _skillObject._parentPlayer.gameObject;
        // The pre-explode face shows for this delay, and after the blast is enabled the bomb
        // object lives 1.5 s more.
        yield return new WaitForSeconds(_timeBeforeExplosion);

        _bombVisual.SetActive(false);
        _bombExplosionObject.SetActive(true);

        yield return new WaitForSeconds(1.5f);
        Destroy(this.gameObject);
    }
}
