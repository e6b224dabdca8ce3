using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// Fires a shot spawned from a pool at its targeter's target; the target takes the ability's
/// damage when the shot arrives.
/// </summary>
public class SpawnPoolAbility : BaseAbility
{
    public string poolName = "main";
    public string prefabName;

    protected SpawnPool pool
    {
        get { return PoolManager.Pools[poolName]; }
    }

    /// <summary>
    /// Fires and is done: the shot flies on its own, so the ability can fire again on its cooldown.
    /// </summary>
    protected override IEnumerator Run()
    {
        Transform target = targeter != null ? targeter.target : null;
        if (target != null)
            StartCoroutine(Shoot(target));
        yield break;
    }

    IEnumerator Shoot(Transform target)
    {
        Health health = target.GetComponent<Health>();
        Transform shot = pool.Spawn(prefabName, transform.position, Quaternion.identity);
        Projectile projectile = shot.GetComponent<Projectile>();
        if (projectile != null)
        {
            projectile.SetDestination(target.position);
            while (projectile.flying)
                yield return null;
        }
        else
        {
            pool.Despawn(shot);
        }
        if (health != null)
            health.Damage(damage, specialAttackFlags, specialAttackMultiplier);
    }
}
