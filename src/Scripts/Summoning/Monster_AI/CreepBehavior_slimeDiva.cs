/*
 * Drives an aggroed creep through repeating attack cycles: FixedUpdate starts
 * SlimeDiva_InitBehavior, which picks one of three attacks at random, plays its animation, moves
 * the creep to another path-find node while it ignores its target, then clears _initBehavior so
 * the next cycle can begin. The public SlimeDiva_AoeAttack, SlimeDiva_OrbAttack and
 * SlimeDiva_TitBulletAttack methods spawn pooled projectiles and do nothing while the creep
 * ignores its target or has none. _initBehavior is the shared gate, and Reset_Behavior stops all
 * coroutines and reopens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using DevZone;

public class CreepBehavior_slimeDiva : CreepBehavior
{
    [Header("Slime Diva Behavior")]
    [SerializeField] private float _bufferBeforeNextPosition = 1.65f;
    /// <summary>
    /// True while an attack cycle runs; it is also set on spawn, and in that case only
    /// Reset_Behavior clears it within this class.
    /// </summary>
    private bool _initBehavior = false;

    [Header("AOE Slime Spike")]
    [SerializeField] private GameObject _aoeAttackObject = null;

    [Header("Slime Orb")]
    [SerializeField] private GameObject _slimeOrbPrefab = null;
    [SerializeField] private Transform _slimeOrbSpawnpoint = null;

    [Header("Tit Bullets")]
    [SerializeField] private GameObject _titBulletPrefab = null;
    [SerializeField] private Transform _titBulletShooter_L = null;
    [SerializeField] private Transform _titBulletShooter_R = null;
    [SerializeField] private float _titBulletRate = 0.25f;
    /// <summary>
    /// Bullets per volley, fired from alternating shooters every _titBulletRate seconds; the
    /// defaults give 36 × 0.25 = 9 s.
    /// </summary>
    [SerializeField] private int _titBulletAmount = 36;

    [Header("Audio")]
    [SerializeField] private AudioSource _tittyBulletAsrc = null;
    [SerializeField] private AudioClip _laughClip = null;
    [SerializeField] private AudioClip _aoeAttackClip = null;

    public override void Behavior_OnFixedUpdate()
    {
        //	If not aggroed, exit function, we do not want the creep to move towards
        //	current path-find node if it is not aggroed.
        if (!_baseCreep.Network_aggroedNetObj) { return; }

        //  Init behavior.
        if (_initBehavior == true) { return; }

        // Runs once per cycle: the coroutine sets _initBehavior before its first wait, so later
        // fixed updates return above until the cycle ends.
        _baseCreep._creepRB.AddForce(transform.forward * 85.5f, ForceMode.Impulse);
        StartCoroutine(SlimeDiva_InitBehavior());
    }

    public override void Server_Behavior_OnSpawn()
    {
        base.Server_Behavior_OnSpawn();
        _baseCreep._creepRB.AddForce(transform.forward * 85.5f, ForceMode.Impulse);
        // Spawns with a forward push and the gate closed, so no cycle starts until _initBehavior
        // is cleared.
        _initBehavior = true;
    }

    //  Override OnHurt function...
    public override void Behavior_OnHurt()
    {

    }

    //  Disable updates if not aggroed.
    public override void Behavior_OnUpdate()
    {
        //	If not aggroed, exit function, we do not want the creep to move towards
        //	current path-find node if it is not aggroed.
        if (!_baseCreep.Network_aggroedNetObj) { return; }

        // Keeps both shooters aimed at the target every frame; bullets take the shooter's rotation
        // when they spawn.
        _titBulletShooter_L.LookAt(_baseCreep.Network_aggroedNetObj.transform);
        _titBulletShooter_R.LookAt(_baseCreep.Network_aggroedNetObj.transform);
    }

    public override void Reset_Behavior()
    {
        // Also ends a running TitBullet_Shoot volley or reposition wait, and lifts the
        // ignore-aggro state that repositioning set.
        StopAllCoroutines();
        _baseCreep.Network_ignoreAggroedTarget = false;
        _initBehavior = false;
    }

    IEnumerator SlimeDiva_InitBehavior()
    {
        //  Check if we are aggroed. If not, then do not let the enumerator to continue.
        if (!_baseCreep.Network_aggroedNetObj) { yield break; }

        //  Init behavior.
        if (_initBehavior == true) { yield break; }
        _initBehavior = true;

        yield return new WaitForSeconds(0.2f);

        // Integer Random.Range excludes the max, so 0, 1 and 2 are equally likely.
        int _randAtk = Random.Range(0, 3);

        switch (_randAtk)
        {
            case 0:
                //  Orb attack.
                _baseCreep._creepRB.AddForce(-transform.forward * 15.5f, ForceMode.Impulse);
                _baseCreep.Server_CrossFadeAnim("Attack03", 0.05f, 1);
                _baseCreep._attackActionBuffer = 1.25f;
                yield return new WaitForSeconds(1.3f);
                break;
            case 1:
                //  Melee attack.
                _baseCreep._creepRB.AddForce(transform.forward * 25.5f, ForceMode.Impulse);
                _baseCreep.Server_CrossFadeAnim("Attack01", 0f, 1);
                _baseCreep._attackActionBuffer = 1.25f;
                // Below 60% of max health the melee may chain: after 1.2 s a 50% roll adds one
                // extra swing, and below 30% a second follows 1.2 s later; with max 1000, health
                // 500 can get one extra swing and 250 two.
                if (_statusEntity._currentHealth <= _baseCreep._statStruct._maxHealth * 0.6f)
                {
                    yield return new WaitForSeconds(1.2f);

                    int _randShot = Random.Range(0, 2);

                    if (_randShot == 1)
                    {
                        Init_AoeAttackSwing();

                        if (_statusEntity._currentHealth <= _baseCreep._statStruct._maxHealth * 0.3f)
                        {
                            yield return new WaitForSeconds(1.2f);
                            Init_AoeAttackSwing();
                        }
                    }
                }
                break;
            case 2:
                //  Tit bullet attack.
                _baseCreep.Server_CrossFadeAnim("Attack02", 0.05f, 1);
                _baseCreep._attackActionBuffer = 1.25f;
                yield return new WaitForSeconds(1.3f);
                break;
        }

        yield return new WaitForSeconds(_bufferBeforeNextPosition);

        //Gets new position to jump to while ignoring aggro
        _baseCreep.Network_ignoreAggroedTarget = true;
        // Adds a random offset of 1 to node count − 1 (1, 2 or 3 for four nodes) to the node
        // index, then targets that node while aggro is ignored.
        _baseCreep._pathFindCtrl.CurrentNodeIndex += Random.Range(1, _baseCreep._pathFindCtrl._pathFindNodes.Length);
        _baseCreep._pathFindCtrl._target = _baseCreep._pathFindCtrl._pathFindNodes[_baseCreep._pathFindCtrl.CurrentNodeIndex];

        // wait till destination near is hit
        yield return new WaitForSeconds(0.35f);

        // Polls each frame until the path-find controller reports it has stopped near the new
        // target.
        while (!_baseCreep._pathFindCtrl._isStoppedAndNearTarget)
        {
            yield return null;
        }

        _baseCreep.Network_ignoreAggroedTarget = false;
        yield return new WaitForSeconds(1.35f);

        // Reopens the gate; the next aggroed FixedUpdate gives the forward push and starts a new
        // cycle.
        _initBehavior = false;
    }

    void Init_AoeAttackSwing()
    {
        // Switching layer 1 to Empty first lets Attack01 start again from the beginning even if it
        // is already playing.
        _baseCreep.Server_CrossFadeAnim("Empty", 0f, 1);
        _baseCreep.Server_CrossFadeAnim("Attack01", 0f, 1);
    }

    public void SlimeDiva_AoeAttack()
    {
        // Skipped while the base creep's _ignoreAggroedTarget is set or no target is aggroed.
        if (_baseCreep._ignoreAggroedTarget) { return; }
        if (!_baseCreep.Network_aggroedNetObj) { return; }

        //  Generate ahd init object.
        LayerMask _groundLayer = LayerMask.GetMask("Ground");
        RaycastHit _getPos;
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        // An unlimited downward ray finds the Ground below the target, and the spike area is
        // placed at that hit point.
        _physicsScene.Raycast(_baseCreep.Network_aggroedNetObj.transform.position, Vector3.down, out _getPos, Mathf.Infinity, _groundLayer);
        GameObject _aoeInstance = PoolManager._current.GenerateObject(_aoeAttackObject, string.Empty, 0f);
        ProjectileObject[] _projectileObject = _aoeInstance.GetComponentsInChildren<ProjectileObject>();

        // Parenting to this creep and then detaching leaves the pooled instance as a root object
        // in the creep's scene, and SetAsLastSibling puts it last among that scene's roots.
        _aoeInstance.transform.SetParent(this.transform);
        _aoeInstance.transform.SetParent(null);
        _aoeInstance.transform.SetAsLastSibling();
        _aoeInstance.transform.position = _getPos.point;

        for (int i = 0; i < _projectileObject.Length; i++)
        {
            // Every projectile inside the AOE object gets this creep as its _parentTransform.
            _projectileObject[i]._parentTransform = this.transform;
        }

        _tittyBulletAsrc.pitch = 1f;
        _tittyBulletAsrc.PlayOneShot(_aoeAttackClip, 1f);
    }

    public void SlimeDiva_OrbAttack()
    {
        if (_baseCreep._ignoreAggroedTarget) { return; }
        if (!_baseCreep.Network_aggroedNetObj) { return; }

        //  Generate and init object.
        GameObject _bulletInstance = PoolManager._current.GenerateObject(_slimeOrbPrefab, string.Empty, 0f);
        ProjectileObject _projectileObject = _bulletInstance.GetComponentInChildren<ProjectileObject>();

        _projectileObject._parentTransform = this.transform;
        // The orb's CombatCollider gets this creep as its _parentObject.
        _bulletInstance.GetComponentInChildren<CombatCollider>()._parentObject = this.gameObject;
        _bulletInstance.transform.SetParent(this.transform);
        _bulletInstance.transform.SetParent(null);
        _bulletInstance.transform.SetAsLastSibling();
        _bulletInstance.transform.SetPositionAndRotation(_slimeOrbSpawnpoint.position, _slimeOrbSpawnpoint.rotation);

        _tittyBulletAsrc.pitch = .95f;
        _tittyBulletAsrc.PlayOneShot(_aoeAttackClip, 1f);
    }

    public void SlimeDiva_TitBulletAttack()
    {
        if (_baseCreep._ignoreAggroedTarget) { return; }
        if (!_baseCreep.Network_aggroedNetObj) { return; }

        //  Init tit bullets.
        StartCoroutine(TitBullet_Shoot());
    }

    IEnumerator TitBullet_Shoot()
    {
        // Counts down a local copy, so _titBulletAmount itself never changes.
        int _bulletAmount = _titBulletAmount;

        // The do-while fires at least one bullet even if _titBulletAmount is 0 or less.
        do
        {
            //  Generate and init object.
            _baseCreep._attackActionBuffer = 0.85f;
            // Losing the target clears layer 1's animation and zeroes the count; this pass's
            // bullet still spawns, from the left shooter since 0 is even, and the loop ends after
            // the decrement.
            if (!_baseCreep.Network_aggroedNetObj) 
            {
                _baseCreep._creepAnim.CrossFade("Empty", 0f, 1);
                _bulletAmount = 0;
            }

            GameObject _bulletInstance = PoolManager._current.GenerateObject(_titBulletPrefab, string.Empty, 0f);
            _bulletInstance.GetComponentInChildren<CombatCollider>()._parentObject = this.gameObject;
            _bulletInstance.transform.SetParent(this.transform);
            _bulletInstance.transform.SetParent(null);
            _bulletInstance.transform.SetAsLastSibling();

            // Even remaining counts use the left shooter and odd counts the right; with 36, the
            // first shot is left, the second right, and so on.
            if (_bulletAmount % 2 == 0)
            {
                _bulletInstance.transform.SetPositionAndRotation(_titBulletShooter_L.position, _titBulletShooter_L.rotation);
            }
            else
            {
                _bulletInstance.transform.SetPositionAndRotation(_titBulletShooter_R.position, _titBulletShooter_R.rotation);
            }

            _tittyBulletAsrc.pitch = 1f;
            // Stop then Play restarts the source's own clip on every shot.
            _tittyBulletAsrc.Stop();
            _tittyBulletAsrc.Play();

            _bulletAmount--;
            yield return new WaitForSeconds(_titBulletRate);
        }
        while (_bulletAmount > 0);

        //  Laugh.
        yield return new WaitForSeconds(0.45f);

        // After the volley there is a 50% chance to play the laugh clip.
        int _randLaugh = Random.Range(0, 2);
        if (_randLaugh == 1)
        {
            _tittyBulletAsrc.PlayOneShot(_laughClip, 1f);
        }
    }
}
