using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The boss tower's default skill: once the tower is down to its skill requirement share of hit
/// points, the hero's skill animation strikes every enemy within the skill range at the tower's
/// attack power times the skill multiplier.
/// </summary>
public class BossTowerZenmetsu : BaseBossTowerSkill {

    public override bool conditionsMet
    {
        get
        {
            return bossTower.health.hitpoints <= bossTower.health.maxHitpoints * bossTower.skillRequirementMultiplier && HasTarget();
        }
    }

    protected override IEnumerator Run()
    {
        if (_animator != null)
        {
            SubscribeToAnimator();
            _animator.SetTrigger("skill");
        }
        yield break;
    }

    public override void OnSkill()
    {
        UnSubscribeToAnimator();
        foreach (Character target in FindTargets())
        {
            target.health.Damage(attackPower * bossTower.skillAttackMultiplier, specialAttackFlags, specialAttackMultiplier);
        }
    }

    public override bool HasTarget()
    {
        return HasEnemyTargetWithinRange(bossTower.skillAttackRange + bossTower.halfSize);
    }

    public override List<Character> FindTargets()
    {
        return EnemyTargetsWithinRange(bossTower.skillAttackRange + bossTower.halfSize);
    }
}
