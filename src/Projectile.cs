using UnityEngine;
using PathologicalGames;

/// <summary>
/// A shot that flies in a straight line to its destination at speed units per second of game time,
/// then goes back to the pool it was spawned from.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float speed = 20f;
    /// <summary>Shells land on the ground under their destination.</summary>
    public bool targetGround;
    public bool flying;

    private Vector3 destination;

    public void SetDestination(Vector3 destination)
    {
        if (targetGround)
            destination.y = 0f;
        this.destination = destination;
        flying = true;
    }

    void Update()
    {
        if (!flying)
            return;
        float step = speed * GameTime.deltaTime;
        if (Vector3.Distance(transform.position, destination) <= step)
        {
            transform.position = destination;
            flying = false;
            SpawnPool pool = GetComponentInParent<SpawnPool>();
            if (pool != null)
                pool.Despawn(transform);
        }
        else
        {
            transform.position = transform.position + (destination - transform.position).normalized * step;
        }
    }
}
