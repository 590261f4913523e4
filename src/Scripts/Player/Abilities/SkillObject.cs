using UnityEngine;

// Carries the skill that spawned this object (rank, caster) for its combat colliders, projectiles and behaviour.
public class SkillObject : MonoBehaviour
{
    [Header("Skill Object")]
    public ScriptableSkill _scriptSkill = null;
    public int _skillRank = 0;
    public Player _parentPlayer = null;

    [Tooltip("Destroys the object after this many seconds (0 = it lives until its behaviour or owner removes it).")]
    public float _destroyTime = 0f;

    private void Start()
    {
        if (_destroyTime > 0f) { Destroy(gameObject, _destroyTime); }
    }
}
