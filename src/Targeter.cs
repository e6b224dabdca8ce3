using UnityEngine;
using PathologicalGames;

/// <summary>
/// Base of the towers: the tower's tracker, its current target and the ability it fires.
/// </summary>
public class Targeter : MonoBehaviour
{
    public bool CanTargetAir = true;
    public bool CanTargetGround = true;
    public Transform target;

    private TargetTracker _targetTracker;
    private BaseAbility _ability;

    public TargetTracker targetTracker
    {
        get
        {
            if (_targetTracker == null)
                _targetTracker = GetComponent<TargetTracker>();
            return _targetTracker;
        }
    }

    public BaseAbility ability
    {
        get
        {
            if (_ability == null)
                _ability = GetComponent<BaseAbility>();
            return _ability;
        }
    }

    /// <summary>
    /// The nearest living tracked target this tower can hit (flying units need CanTargetAir,
    /// others CanTargetGround); null if none.
    /// </summary>
    public Transform SelectTarget()
    {
        Transform best = null;
        float bestDistance = float.MaxValue;
        foreach (GameObject t in targetTracker.targets)
        {
            Transform candidate = t.transform;
            Character character = candidate.GetComponent<Character>();
            bool flying = character != null && character.flying;
            if (flying ? !CanTargetAir : !CanTargetGround)
                continue;
            Health health = candidate.GetComponent<Health>();
            if (health != null && health.hitpoints <= 0)
                continue;
            float distance = Vector3.Distance(candidate.position, transform.position);
            if (distance < bestDistance)
            {
                best = candidate;
                bestDistance = distance;
            }
        }
        return best;
    }

    public virtual void EnterAttackMode()
    {
    }
}
