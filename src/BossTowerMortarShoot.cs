/*
 * Performs a boss tower ring attack driven by the attack animation's event. Sixteen projectiles
 * fly outward in a circle, and one second later every enemy between the minimum and maximum area
 * ranges takes damage. Run only subscribes and triggers the animation; the damage comes from the
 * coroutine that OnAttack starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class BossTowerMortarShoot : BaseBossTowerSkill {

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
        prefabName = param1;
    }


    public override void OnAttack()
    {
        UnSubscribeToAnimator();
        StartCoroutine(_DoAttack());
    }

    IEnumerator _DoAttack()
    {
        Debug.Log("Do Attack: Boss Mortar ");

        if (!string.IsNullOrEmpty(soundGroup))
        {
            MasterAudio.PlaySoundAndForget(soundGroup);
        }

        // Spawn bullets
        int bullets = 16;
        // 360 / 16 gives 22.5 degrees between shots.
        float slice = 360f / bullets;
        // Shots land midway through the ring. With an area range of 10, a minimum of 4 and a half
        // size of 2, each lands (10 + 4) / 2 + 2 = 9 units from the tower.
        float magnitude = ((bossTower.areaAttackRange + bossTower.areaMinAttackRange) * 0.5f) + bossTower.halfSize;
        for (int i = 0; i < bullets; i++)
        {
            float angle = slice * i;
            // Angles are relative to the tower's facing, so the ring turns with the tower.
            Vector3 direction = (transform.rotation * Quaternion.AngleAxis(angle, Vector3.up)) * Vector3.forward;
            Vector3 destinationPoint = transform.position + direction * magnitude;

            Transform spawned = pool.Spawn(prefabName, source.transform.position, Quaternion.identity);
            Projectile projectile = spawned.GetComponent<Projectile>();
            // The projectile takes this object's layer so it counts as the tower's side.
            projectile.gameObject.layer = gameObject.layer;
            projectile.targetGround = true;
            projectile.SetDestination(destinationPoint);

        }



        // Damage follows a fixed delay and goes to targets found again at that moment, not to the
        // points where the shells were aimed.
        yield return new WaitForSeconds(1.0f);


        targets = FindTargets();
        foreach (Character target in targets)
        {
            // do damage
            target.health.Damage(attackPower, specialAttackFlags, specialAttackMultiplier);
        }
    }

    public override bool HasTarget()
    {
        return HasEnemyTargetWithinRange( bossTower.areaAttackRange + bossTower.halfSize, bossTower.areaMinAttackRange + bossTower.halfSize);
    }

    public override List<Character> FindTargets()
    {
        return EnemyTargetsWithinRange(bossTower.areaAttackRange + bossTower.halfSize, bossTower.areaMinAttackRange + bossTower.halfSize);
    }
}
