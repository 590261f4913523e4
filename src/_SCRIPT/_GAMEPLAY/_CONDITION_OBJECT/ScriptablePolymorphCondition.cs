/*
 * Defines a polymorph condition asset holding a model and a colour profile. Neither field is read
 * in this class. Init and End only check a guard: it returns when the target is not the server, or
 * when the server's target has no health left. Update returns at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

[CreateAssetMenu(fileName = "polymorphCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Polymorph Condition", order = 2)]
public class ScriptablePolymorphCondition : ScriptableCondition
{
    [Header("Polymorph Condition")]
    public GameObject _polymorphModel = null;
    public ColorAdjustShader_Profile _polymorphModelColor = new ColorAdjustShader_Profile(){_hue = 0f, _saturation = 1f, _brightness = 0f, _contrast = 1f};

    public override void Init_ConditionEffect(StatusEntity _targetEntity, StatStruct _parentStatStruct)
    {
        bool _killedOrDead = _targetEntity.isServer == false || _targetEntity.isServer == true && _targetEntity._currentHealth <= 0;
        if(_killedOrDead == true)
            return;
    }

    public override void Update_ConditionEffect(StatusEntity _targetEntity, ConditionData _conDat)
    {
        return;
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        bool _killedOrDead = _targetEntity.isServer == false || _targetEntity.isServer == true && _targetEntity._currentHealth <= 0;
        if(_killedOrDead == true)
            return;
    }
}
