/*
 * Each frame Update picks a target building if it has none, walks straight toward it until within
 * reach, then strikes on a cooldown. Health's OnDeath disables the character and destroys its
 * object. Start may replace the default attack power and range with the unit definition's values
 * at the character's level. OnEnable and OnDisable keep the character registered in AllInstances.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// A troop or hero placed for battle. Enabled, it walks to the nearest living enemy building
/// (walls aside) and strikes it at its attack power every attackCooldown seconds until it falls,
/// then goes on to the next. AllInstances lists the enabled, living characters.
/// </summary>
public class Character : MonoBehaviour
{
    public static List<Character> AllInstances = new List<Character>();

    public UnitDefinition unitDefinition;
    public int level = 1;
    public bool flying;
    public float attackPower = 10f;
    public float attackRange = 1f;
    public float attackCooldown = 1f;
    public float moveSpeed = 2f;

    private Health _health;
    private Hero _hero;
    private Health building;
    /// <summary>
    /// Attack range plus half the target's footprint width, since distance is measured centre to
    /// centre; attackRange 1 against a 3-wide building gives 2.5.
    /// </summary>
    private float buildingReach;
    /// <summary>
    /// Starts at zero and counts down every frame, walking included, so the first strike on arrival
    /// is immediate.
    /// </summary>
    private float cooldownLeft;

    public Health health
    {
        get
        {
            if (_health == null)
                _health = GetComponent<Health>();
            return _health;
        }
    }

    public Hero hero
    {
        get
        {
            if (_hero == null)
                _hero = GetComponent<Hero>();
            return _hero;
        }
    }

    public TargetTracker targetTracker
    {
        // Looked up on every access, unlike health and hero, which are cached.
        get { return GetComponent<TargetTracker>(); }
    }

    public AnimationEventListener animationEventListener
    {
        get { return GetComponentInChildren<AnimationEventListener>(); }
    }

    void Awake()
    {
        if (health != null)
            health.OnDeath += HandleOnDeath;
    }

    /// <summary>
    /// A troop's damage and reach come from its unit at its level, when the unit has them.
    /// </summary>
    void Start()
    {
        if (unitDefinition && unitDefinition.HasProperty(UnitPropertyType.Damage))
            attackPower = unitDefinition.GetProperty(UnitPropertyType.Damage, level);
        if (unitDefinition && unitDefinition.HasProperty(UnitPropertyType.AttackRange))
            attackRange = unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
    }

    void OnEnable()
    {
        AllInstances.Add(this);
    }

    void OnDisable()
    {
        AllInstances.Remove(this);
    }

    void HandleOnDeath(Health health)
    {
        // Disabling first runs OnDisable at once, dropping the character from AllInstances before
        // Destroy takes effect at the end of the frame.
        enabled = false;
        Destroy(gameObject);
    }

    void Update()
    {
        // A destroyed target compares equal to null in Unity, so both a destroyed and a dead
        // building trigger a new search.
        if (building == null || building.hitpoints <= 0)
            FindBuilding();
        cooldownLeft -= GameTime.deltaTime;
        if (building == null)
            return;
        Vector3 to = building.transform.position - transform.position;
        to.y = 0f;
        float distance = Vector3.Distance(building.transform.position, transform.position);
        // The 0.01 slack keeps a unit that the clamped step stopped exactly at reach from being
        // treated as still out of reach.
        if (distance > buildingReach + 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(to.normalized, Vector3.up);
            // The step is clamped to the gap left: distance 4, reach 2.5, speed 2 and a 0.5-second
            // frame move it min(1, 1.5) = 1.
            transform.position = transform.position + to.normalized * Mathf.Min(moveSpeed * GameTime.deltaTime, distance - buildingReach);
        }
        else if (cooldownLeft <= 0)
        {
            building.Damage(attackPower, SpecialAttackType.None, 1f);
            cooldownLeft = attackCooldown;
        }
    }

    void FindBuilding()
    {
        building = null;
        float best = float.MaxValue;
        foreach (GridObject gridObject in FindObjectsOfType<GridObject>())
        {
            Health candidate = gridObject.GetComponent<Health>();
            // Skips objects without Health, dead buildings, walls and objects on this character's
            // own layer.
            if (candidate == null || candidate.hitpoints <= 0 || gridObject.gameObject.layer == gameObject.layer || candidate.kind == SpecialAttackType.Walls)
                continue;
            float distance = Vector3.Distance(gridObject.transform.position, transform.position);
            if (distance < best)
            {
                best = distance;
                building = candidate;
                buildingReach = attackRange + gridObject.size.x * 0.5f;
            }
        }
    }
}
