using UnityEngine;

public delegate void HealthDelegate(Health health);

/// <summary>
/// Hit points of a unit or building. OnStart is raised at Start, OnDamaged on every hit and
/// OnDeath once, when the hit points reach zero.
/// </summary>
public class Health : MonoBehaviour
{
    public float maxHitpoints = 100f;
    public float hitpoints = 100f;

    public event HealthDelegate OnStart;
    public event HealthDelegate OnDamaged;
    public event HealthDelegate OnDeath;

    /// <summary>
    /// What this is as a target: a flying or ground unit, a wall or another building.
    /// </summary>
    public SpecialAttackType kind
    {
        get
        {
            Character character = GetComponent<Character>();
            if (character != null)
                return character.flying ? SpecialAttackType.Air : SpecialAttackType.Ground;
            GridObject gridObject = GetComponent<GridObject>();
            if (gridObject != null && gridObject.unitDefinition && gridObject.unitDefinition.name == "Walls")
                return SpecialAttackType.Walls;
            return SpecialAttackType.Buildings;
        }
    }

    void Start()
    {
        if (OnStart != null)
            OnStart(this);
    }

    /// <summary>
    /// The multiplier applies when the flags name this target's kind. A dead target takes no damage.
    /// </summary>
    public void Damage(float amount, SpecialAttackType specialAttackFlags, float specialAttackMultiplier)
    {
        if (hitpoints <= 0)
            return;
        if ((specialAttackFlags & kind) != 0)
            amount *= specialAttackMultiplier;
        hitpoints = Mathf.Max(0f, hitpoints - amount);
        if (OnDamaged != null)
            OnDamaged(this);
        if (hitpoints <= 0 && OnDeath != null)
            OnDeath(this);
    }
}
