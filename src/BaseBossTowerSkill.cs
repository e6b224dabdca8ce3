/*
 * Supplies boss tower skills with animation wiring, target queries and a scaled attack power.
 * Start takes the Animator, AnimationEventListener and TargetTracker from this object's Character,
 * from the hero spawned at the tower's altar, or from this object's children, in that order.
 * Subclasses subscribe to the listener before triggering an attack animation and unsubscribe in
 * their OnAttack callback, so the two calls must stay paired. Target queries scan every Character
 * instance. They skip characters on this object's layer and characters whose flying state the
 * skill is set not to target, and they compare squared distances.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class BaseBossTowerSkill : SpawnPoolAbility {

    /// <summary>
    /// Multiplies the tower's attack power; 0.5 with a tower attack power of 200 gives 100.
    /// </summary>
    public float attackPotency = 1.0f;

    public bool canTargetFlying = true;
    public bool canTargetGround = true;


    private BossTower _bossTower;

    public BossTower bossTower {
        get {
            if (_bossTower == null)
            {
                _bossTower = GetComponent<BossTower>();
            }

            return _bossTower;
        }
    }



    protected Animator _animator;
    protected TargetTracker _targetTracker;
    protected AnimationEventListener _animationListener;



    /// <summary>
    /// True at this level; subclasses can override it to add preconditions.
    /// </summary>
    public virtual bool conditionsMet
    {
        get
        {
            return true;
        }
    }

    public float attackPower
    {
        get
        {
            return bossTower.attackPower * attackPotency;
        }
    }

    public virtual void Start()
    {
    

        // If player controlled hero use these
        if (character != null)
        {
            _animationListener = character.animationEventListener;
            // The Animator is read from the listener's object, so both must sit on the same
            // GameObject.
            _animator = character.animationEventListener.GetComponent<Animator>();
            _targetTracker = character.targetTracker;

        }
        else if (bossTower.heroAltar.spawnedHero != null)
        {
            Character heroCharacter = bossTower.heroAltar.spawnedHero.character;
            _animationListener = heroCharacter.animationEventListener;
            _animator = heroCharacter.animationEventListener.GetComponent<Animator>();
            _targetTracker = heroCharacter.targetTracker;
        }
        else
        {
            // ai controlled hero
            _animationListener = GetComponentInChildren<AnimationEventListener>();
            if (_animationListener != null)
            {
                _animator = _animationListener.GetComponent<Animator>();
            }
            else
            {
                // Subclasses test _animator for null and skip the animation-driven attack when it
                // is missing.
                _animator = null; 
            }
            _targetTracker = GetComponent<TargetTracker>();
        }

    }


    public virtual void OnAttack()
    {

    }

    public virtual void OnSkill()
    {

    }

    /// <summary>
    /// Guards against double subscription, which would make each animation event run the handlers
    /// twice.
    /// </summary>
    bool subbed = false;
    public void SubscribeToAnimator()
    {
        if (subbed == true)
        {
            Debug.LogError("Trying to sub twice!");
            return;
        }
        subbed = true;
        
        // Each subscribe must be balanced by UnSubscribeToAnimator before the next one, or the
        // guard logs an error and ignores it.
        _animationListener.OnAttack += OnAttack;
        _animationListener.OnSkill += OnSkill;
    }

    public void UnSubscribeToAnimator()
    {
        if (subbed == false)
        {
            Debug.LogError("Unsubbing when not subbed");
            return;
        }
        subbed = false;
        _animationListener.OnAttack -= OnAttack;
        _animationListener.OnSkill -= OnSkill;
    }

    

    public  bool HasEnemyTargetWithinRange( float maxDistance ) {
      
        // Squared comparison: a range of 5 gives 25, so a target 4 units away (16) counts as in
        // range.
        float maxDistanceSqr = maxDistance * maxDistance;

        List<Character> allCharacters = Character.AllInstances;
        
        foreach (Character c in allCharacters)
        {
            // A shared layer means the same side, so allies are skipped.
            if (c.gameObject.layer == gameObject.layer)
            {
                continue;
            }


            if (c.flying == true && canTargetFlying == false)
            {
                continue;
            }

            if (c.flying == false && canTargetGround == false)
            {
                continue;
            }

            float distanceSqr;
            Vector3 dif = c.gameObject.transform.position - transform.position;
            distanceSqr = dif.sqrMagnitude;
            if (distanceSqr <= maxDistanceSqr)
            {

                // Returns at the first match, so the result does not depend on the order of
                // AllInstances.
                return true;
            }
        }

        return false;
    }



    public bool HasEnemyTargetWithinRange(float maxDistance, float minDistance)
    {

        float maxDistanceSqr = maxDistance * maxDistance;
        // Ring test: with a maximum of 10 and a minimum of 3, a target 2 units away (4) is too
        // close, while one 5 units away (25) passes because 9 <= 25 <= 100.
        float minDistanceSqr = minDistance * minDistance;

        List<Character> allCharacters = Character.AllInstances;
        
        foreach (Character c in allCharacters)
        {
            if (c.gameObject.layer == gameObject.layer)
            {
                continue;
            }


            if (c.flying == true && canTargetFlying == false)
            {
                continue;
            }

            if (c.flying == false && canTargetGround == false)
            {
                continue;
            }

            float distanceSqr;
            Vector3 dif = c.gameObject.transform.position - transform.position;
            distanceSqr = dif.sqrMagnitude;
            if ( distanceSqr <= maxDistanceSqr && distanceSqr >= minDistanceSqr)
            {

                return true;
            }
        }

        return false;
    }



    public List<Character> EnemyTargetsWithinRange(float maxDistance)
    {

        float maxDistanceSqr = maxDistance * maxDistance;
        // Move to Update if there are perfomance issues
        
        List<Character> allCharacters = Character.AllInstances;
        // A new list on each call, so callers can sort or keep it without affecting anyone else.
        List<Character> withinRange = new List<Character>();
        foreach (Character c in allCharacters)
        {

            if (c.gameObject.layer == gameObject.layer)
            {
                continue;
            }

            if (c.flying == true && canTargetFlying == false)
            {
                continue;
            }

            if (c.flying == false && canTargetGround == false)
            {
                continue;
            }

            float distanceSqr;
            Vector3 dif = c.gameObject.transform.position - transform.position;
            distanceSqr = dif.sqrMagnitude;
            if (distanceSqr <= maxDistanceSqr)
            {

                withinRange.Add(c);
            }
        }
        return withinRange;

    }


    public List<Character> EnemyTargetsWithinRange(float maxDistance, float minDistance)
    {

        float maxDistanceSqr = maxDistance * maxDistance;
        float minDistanceSqr = minDistance * minDistance;
        // Move to Update if there are perfomance issues

        List<Character> allCharacters = Character.AllInstances;
        List<Character> withinRange = new List<Character>();
        foreach (Character c in allCharacters)
        {

            if (c.gameObject.layer == gameObject.layer)
            {
                continue;
            }

            if (c.flying == true && canTargetFlying == false)
            {
                continue;
            }

            if (c.flying == false && canTargetGround == false)
            {
                continue;
            }

            float distanceSqr;
            Vector3 dif = c.gameObject.transform.position - transform.position;
            distanceSqr = dif.sqrMagnitude;
            if (distanceSqr <= maxDistanceSqr && distanceSqr >= minDistanceSqr)
            {
               
                withinRange.Add(c);
            }
        }
        return withinRange;

    }

    public virtual bool HasTarget()
   {
      // Ranges are measured from the tower's centre, so half the tower's size is added to reach
      // past its footprint.
      return HasEnemyTargetWithinRange(bossTower.singleTargetAttackRange + bossTower.halfSize);
   }

    public virtual List<Character> FindTargets()
    {
        return EnemyTargetsWithinRange(bossTower.singleTargetAttackRange + bossTower.halfSize);
    }

    public virtual Character FindSingleTarget()
    {
        List<Character> characters = EnemyTargetsWithinRange(bossTower.singleTargetAttackRange + bossTower.halfSize);

        // Sorted nearest first by Compare, so the nearest enemy in range is returned, or null when
        // there is none.
        characters.Sort(Compare);

        if (characters.Count > 0)
        {
            return characters[0];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Orders characters by squared distance from this object, ascending, so nearer characters come
    /// first.
    /// </summary>
    protected int Compare(Character characterA, Character characterB)
    {
        Transform transformA = characterA.transform;
        Transform transformB = characterB.transform;
        float distanceBetweenA = (transformA.position - transform.position).sqrMagnitude;
        float distanceBetweenB = (transformB.position - transform.position).sqrMagnitude;

        return distanceBetweenA.CompareTo(distanceBetweenB);
    }
}
