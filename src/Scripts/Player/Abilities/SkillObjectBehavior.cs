using UnityEngine;

// Base of a skill object's own behaviour: Init_ once the object is set up, Update_ each frame, End_ when it stops.
public class SkillObjectBehavior : MonoBehaviour
{
    [Header("Skill Object Behavior")]
    public SkillObject _skillObject = null;

    private void Awake()
    {
        _skillObject = GetComponentInParent<SkillObject>();
    }

    private void Start()
    {
        Init_SkillBehavior();
    }

    private void Update()
    {
        if (!_skillObject) { return; }

        Update_SkillBehavior();
    }

    public virtual void Init_SkillBehavior() { }

    public virtual void Update_SkillBehavior() { }

    public virtual void End_SkillBehavior() { }
}
