/*
 * Runs a charge attack for a creep. Behavior_OnFixedUpdate starts Mekboar_Charge when there is a
 * target, no charge is running, the cooldown has run out and the path controller reports the creep
 * stopped near the target. The coroutine moves through rev-up, charge and rest phases, sharing
 * _isChargeAttacking, _chargeFocus and the cooldown with the update methods. Reset_Behavior stops
 * the coroutine and restores the push collider, pathing and facing flags; knockback calls it on
 * every fixed step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class CreepBehavior_Mekboar : CreepBehavior
{
    [Header("Mekboar Behavior")]
    [SerializeField] float _chargeRevUpTime = 1.5f;
    [SerializeField] float _chargeRestBufferTime = 2.5f;
    [SerializeField] float _chargeColliderDisableBuffer = 0.65f;
    [SerializeField] float _chargeCooldown = 0.45f;
    [SerializeField] ParticleSystem _chargeDustEffect = null;
    bool _isChargeAttacking = false;
    /// <summary>
    /// True only during the rev-up, when horizontal velocity is zeroed so the creep stands still.
    /// </summary>
    bool _chargeFocus = false;
    float _currentChargeCooldown = 0f;

    public override void Server_Behavior_OnSpawn()
    {

    }

    public override void Behavior_OnHurt()
    {

    }

    public override void Reset_Behavior()
    {
        StopAllCoroutines();

        _baseCreep.Server_CrossFadeAnim("Empty", 0f, 1);
        _baseCreep._creepPushCollider.enabled = true;

        _baseCreep._pathFindCtrl.Network_dontLookAtTarget = false;
        _baseCreep._pathFindCtrl._disablePathing = false;
        _baseCreep._creepPushCollider.gameObject.SetActive(true);

        _isChargeAttacking = false;
        _chargeFocus = false;
        // Because the cooldown restarts here, it is refilled on every knocked-back step; with
        // 0.45, a new charge can begin only 0.45 s after knockback ends.
        _currentChargeCooldown = _chargeCooldown;
        _chargeDustEffect.Stop();
    }

    public override void Behavior_OnUpdate()
    {
        if(_currentChargeCooldown > 0f)
        {
            _currentChargeCooldown -= Time.deltaTime;
        }
        else
        {
            _currentChargeCooldown = 0f;
        }

        if (_isChargeAttacking)
        {
            // Held at 0.85 on every frame of a charge.
            _baseCreep._attackActionBuffer = 0.85f;
        }
    }

    public override void Behavior_OnFixedUpdate()
    {
        // The coroutine sets the cooldown and clears _isChargeAttacking in the same step, so a
        // normal finish does not land here.
        if(_currentChargeCooldown > 0f && _isChargeAttacking)
        {
            Reset_Behavior();
        }

        else
        {
            if (_baseCreep._isKnockedBack)
            {
                Reset_Behavior();
            }
            else
            {
                if (_baseCreep.Network_aggroedNetObj)
                {
                    if (!_isChargeAttacking)
                    {
                        if (_currentChargeCooldown <= 0f)
                        {
                            if (_baseCreep._pathFindCtrl._isStoppedAndNearTarget)
                            {
                                StartCoroutine(Mekboar_Charge());
                            }
                        }
                    }
                }

                if(_chargeFocus && _baseCreep._knockbackBuffer <= 0f)
                {
                    // Keeps only vertical velocity, and only once the knockback buffer has run
                    // out.
                    _baseCreep._creepRB.velocity = new Vector3(0f, _baseCreep._creepRB.velocity.y, 0f);
                }
            }
        }
    }

    /// <summary>
    /// With the defaults: a 1.5 s rev-up, then Attack02 with the push collider off for 0.65 + 0.25
    /// s. Next comes a 2.5 s rest with dontLookAtTarget raised. Pathing then returns, and after
    /// 1.25 s more the cooldown and collider come back, about 6.15 s in all.
    /// </summary>
    IEnumerator Mekboar_Charge()
    {
        if (!_baseCreep.Network_aggroedNetObj)
        {
            yield break;
        }

        if (_isChargeAttacking)
        {
            yield break;
        }

        _isChargeAttacking = true;
        _chargeFocus = true;
        _baseCreep._pathFindCtrl._disablePathing = true;
        _baseCreep.Server_CrossFadeAnim("Attack01", 0f, 1);
        yield return new WaitForSeconds(_chargeRevUpTime);

        _chargeFocus = false;
        _baseCreep.Server_CrossFadeAnim("Attack02", 0f, 1);
        _baseCreep._creepPushCollider.gameObject.SetActive(false);
        yield return new WaitForSeconds(_chargeColliderDisableBuffer);

        yield return new WaitForSeconds(0.25f);

        _baseCreep._pathFindCtrl.Network_dontLookAtTarget = true;
        yield return new WaitForSeconds(_chargeRestBufferTime);

        _baseCreep.Server_CrossFadeAnim("Empty", 0f, 1);
        _baseCreep._pathFindCtrl._disablePathing = false;
        _baseCreep._pathFindCtrl.Network_dontLookAtTarget = false;
        yield return new WaitForSeconds(1.25f);

        _currentChargeCooldown = _chargeCooldown;
        _baseCreep._creepPushCollider.gameObject.SetActive(true);

        _isChargeAttacking = false;
    }

    /// <summary>
    /// Starts the dust particles; Reset_Behavior stops them.
    /// </summary>
    public void Play_DustEffect()
    {
        _chargeDustEffect.Play();
    }
}
