/*
 * Homing projectile: each physics step it steers toward the nearest MissileTarget. The server
 * broadcasts its position and velocity to clients and despawns it after lifeTime seconds.
 */
using FishNet.Object;
using UnityEngine;

public class Missile : NetworkBehaviour
{
    public Transform targetObj;
    public Rigidbody rigbod;

    public bool seakTargets = true;
    public float speed = 1, dampner = 1;

    public bool hasLifeTime = true;
    public float lifeTime = 3;
    float lifeClock;

    void FixedUpdate()
    {
        // FindTarget needs RepeatObject.center for the map size, so nothing runs until it exists.
        if (!RepeatObject.center)
        {
            return;
        }
        if (seakTargets)
        {
            Vector3 targetDelta;
            targetObj = FindTarget(out targetDelta);
            Vector3 reactionDelta = -rigbod.velocity;
            Rigidbody targetRig = targetObj ? targetObj.GetComponent<Rigidbody>() : null;
            if (targetRig)
            {
                reactionDelta += targetRig.velocity;
            }
            // Adds the direction to the target times speed, plus the velocity difference times
            // dampner. With dampner 1 the missile takes the target's velocity plus the steering
            // term. With no target and dampner 1, it stops.
            rigbod.velocity += targetDelta * speed + reactionDelta * dampner;
        }

        if (IsServer) //only the server updates these values
        {
            Sync(transform.position, rigbod.velocity);
            if (hasLifeTime)
            {
                lifeClock += Time.fixedDeltaTime;
                if (lifeClock >= lifeTime)
                {
                    DespawnSelf();
                }
            }
        }
    }


    [ObserversRpc(ExcludeServer = true)]
    public void Sync(Vector3 newPos, Vector3 newVelocity)
    {
        transform.position = newPos;
        rigbod.velocity = newVelocity;
    }

    public Transform FindTarget(out Vector3 closestDirection)
    {
        float close = float.PositiveInfinity;
        Transform target = null;
        closestDirection = Vector3.zero;
        foreach (Transform t in MissileTarget.allTargets)
        {
            // Each target's offset is corrected by RepeatObject.GetRepeatPos with the map size,
            // and the shortest corrected offset wins.
            Vector3 direction = RepeatObject.GetRepeatPos(t.position - transform.position,
                RepeatObject.center.mapSize) + t.position - transform.position;
            if (direction.magnitude < close)
            {
                close = direction.magnitude;
                target = t;
                closestDirection = direction;
            }
        }
        return target;
    }

    public void DespawnSelf()
    {
        Despawn(gameObject);
    }
}
