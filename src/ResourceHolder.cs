using UnityEngine;

/// <summary>
/// A building part holding loot of one resource type. As damage takes the building's hit points,
/// the same share of the loot it still holds is awarded (all of it when it falls).
/// </summary>
public abstract class ResourceHolder<T> : MonoBehaviour where T : ResourceHolder<T>
{
    public delegate void ResourceAwardDelegate(T source, float amount);
    public event ResourceAwardDelegate OnResourceAward;

    public ResourceType resourceType;
    public float resource;

    float hitpointShare = 1;

    protected virtual void Awake()
    {
        Health health = GetComponent<Health>();
        if (health != null)
        {
            health.OnDamaged += Award;
            health.OnDeath += Award;
        }
    }

    void Award(Health health)
    {
        float share = health.maxHitpoints > 0 ? Mathf.Clamp01(health.hitpoints / health.maxHitpoints) : 0;
        if (share >= hitpointShare)
            return;
        float amount = resource * (hitpointShare - share) / hitpointShare;
        hitpointShare = share;
        resource -= amount;
        if (OnResourceAward != null)
            OnResourceAward((T)this, amount);
    }
}
