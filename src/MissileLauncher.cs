/*
 * Lets the owning client fire missiles toward the mouse cursor and reacts when missiles touch this
 * body. A left click on the owner turns the cursor into a world-space direction and sends it to
 * the server. The server spawns the missile with the launcher's velocity plus a push, and applies
 * recoil to the launcher. A missile that arrives slowly is caught: the server merges momentum,
 * despawns it and refunds the synced amo counter. A fast one bounces both bodies apart.
 */
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using System.Collections.Generic;
using UnityEngine;

public class MissileLauncher : NetworkBehaviour
{
    public float initialSpeed = 10f;
    public float maxCatchVelocity = 10f;
    public float bounce = .8f;
    public float distance = 1f;
    public Rigidbody rigbod;
    public List<Missile> missiles = new List<Missile>();
    public Missile missilePrfb;

    public bool countAmo = true;
    [SyncVar]
    public int amo = 10;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if(IsOwner)
            {
                if (countAmo)
                {
                    if (amo <= 0)
                    {
                        return;
                    }
                }
                // Depth from the camera to the launcher, so ScreenToWorldPoint projects the cursor
                // onto the launcher's z plane; e.g. a camera at z=-10 and a launcher at z=0 give
                // dist 10.
                float dist = transform.position.z - Camera.main.transform.position.z;
                Vector3 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * dist) - transform.position;
                LaunchMissile(dir);
            }
        }
    }
    [ServerRpc]
    public void LaunchMissile(Vector3 direction)
    {
        // The server keeps its own check, and it decrements only when amo is above zero, so a
        // launch never drives the count negative.
        if (countAmo && amo <= 0)
        {
            return;
        }
        // Placed distance units ahead along the aim rather than at the launcher's own position.
        Missile newMissile = Instantiate(missilePrfb, transform.position + direction.normalized * distance, Quaternion.identity);
        Spawn(newMissile.gameObject);
        Vector3 vel = direction.normalized * initialSpeed;
        newMissile.rigbod.velocity = rigbod.velocity + vel;
        // Recoil conserves momentum: e.g. initialSpeed 10, missile mass 1 and launcher mass 5
        // remove 2 units of speed along the aim.
        rigbod.velocity -= vel * newMissile.rigbod.mass / rigbod.mass;
        if (countAmo)
        {
            amo--;
        }
    }
    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("missile"))
        {
            Missile missile = collision.gameObject.GetComponent<Missile>();
            if (missile)
            {
                // A relative speed at or below maxCatchVelocity counts as a catch; anything faster
                // bounces.
                if (collision.relativeVelocity.magnitude <= maxCatchVelocity)
                {
                    CatchMissile(missile);
                }
                else
                {
                    HitByMissile(missile, collision);
                }
            }
        }
    }
    public void HitByMissile(Missile missile, Collision collision)
    {
        Bounce(missile.rigbod, rigbod, collision.relativeVelocity);
    }
    public void AccelerateMissile(Missile missile)
    {
    }
    public void CatchMissile(Missile missile)
    {
        // Only the server merges velocities, despawns the missile and changes amo.
        if (!IsServer)
        {
            return;
        }
        ReconsileVelocities(missile.rigbod, rigbod);
        missile.DespawnSelf();
        if (countAmo)
        {
            amo++;
        }
    }
    public void Bounce(Rigidbody a, Rigidbody b, Vector3 relVel)
    {
        // Each body takes half the relative velocity, scaled by the other body's mass over its own
        // and damped by bounce.
        a.velocity -= relVel / 2 * b.mass / a.mass * bounce;
        b.velocity += relVel / 2 * a.mass / b.mass * bounce;
    }
    public void ReconsileVelocities(Rigidbody a, Rigidbody b)
    {
        // Mass-weighted average, so both bodies share one velocity with total momentum kept; e.g.
        // masses 1 and 3 at speeds 4 and 0 give 1.
        Vector3 vel = (a.mass * a.velocity + b.mass * b.velocity) / (a.mass + b.mass);
        a.velocity = b.velocity = vel;
    }
}
