using UnityEngine;

/// <summary>
/// Deals the damage of the ability beside it.
/// </summary>
public class Damage : MonoBehaviour
{
    private BaseAbility _ability;

    /// <summary>
    /// Applies the ability's damage times scale to the target's Health, with the ability's special
    /// attack flags and multiplier.
    /// </summary>
    public void DealDamage(Transform target, float scale)
    {
        if (_ability == null)
            _ability = GetComponent<BaseAbility>();
        Health health = target != null ? target.GetComponent<Health>() : null;
        if (health != null)
            health.Damage(_ability.damage * scale, _ability.specialAttackFlags, _ability.specialAttackMultiplier);
    }
}
