using UnityEngine;

/// <summary>
/// Sits on a model next to its Animator; the attack and skill animation events call AttackEvent
/// and SkillEvent, which raise OnAttack and OnSkill.
/// </summary>
public class AnimationEventListener : MonoBehaviour
{
    public event System.Action OnAttack;
    public event System.Action OnSkill;

    void AttackEvent()
    {
        if (OnAttack != null)
            OnAttack();
    }

    void SkillEvent()
    {
        if (OnSkill != null)
            OnSkill();
    }
}
