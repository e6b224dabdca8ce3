/*
 * Performs a boss tower area attack in two stages. Run subscribes to the animator and triggers the
 * attack animation. The animation's attack event then spawns the effect prefab at the tower and
 * damages every enemy within the zone area range. Without an Animator no attack happens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class BossTowerBomb : BaseBossTowerSkill {



    public bool setSpeedToCooldown;

    public Transform source;

    public List<Character> targets;

    public string soundGroup = string.Empty;

    protected override IEnumerator Run()
    {
        targets = FindTargets();
        if (_animator != null)
        {
            SubscribeToAnimator();

            _animator.SetTrigger("attack");
        }

        

        yield break;
    }

    public override void UpdateParameters(string param1, string param2)
    {
        // Only the first parameter is used, as the pool prefab name.
        prefabName = param1;
    }


    public override void OnAttack()
    {
        // Unsubscribing first means each animation yields at most one attack, and the next Run can
        // subscribe again without hitting the double-subscribe guard.
        UnSubscribeToAnimator();
        StartCoroutine(_DoAttack());
    }

    IEnumerator _DoAttack()
    {
        Debug.Log("Do Attack: Boss Bomb ");
        
        if (!string.IsNullOrEmpty(soundGroup))
        {
            MasterAudio.PlaySoundAndForget(soundGroup);
        }

        pool.Spawn(prefabName, transform.position, Quaternion.Euler(new Vector3(90f,0f,0f)));

        // Targets are queried again at impact, so enemies that left the zone during the animation
        // are spared.
        targets = FindTargets();
        foreach( Character target in targets)
        {
            // do damage
            target.health.Damage( attackPower, specialAttackFlags, specialAttackMultiplier );
        }


        yield return null;

    }

    public override bool HasTarget()
    {
        return HasEnemyTargetWithinRange( bossTower.zoneAreaAttackRange + bossTower.halfSize );
    }

    public override List<Character> FindTargets()
    {
        return EnemyTargetsWithinRange( bossTower.zoneAreaAttackRange + bossTower.halfSize );
    }
}
