/*
 * Keeps every grabbable physics object in a static list from Awake to OnDestroy and records which
 * grabber holds it. It asks its SyncRigbod to sync on grab, on release, and when collisions start
 * or end, each gated by its own flag.
 */
using FishNet.Managing;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;
using System.Collections.Generic;
using FishNet.Connection;

public class Grabbable : NetworkBehaviour
{
    public Rigidbody rigbod;
    public SyncRigbod sync;
    public GrabBehavior grabber;
    public bool syncOnGrabbed = true;
    public bool syncOnCollision = true;

    public override void Awake()
    {
        base.Awake();
        all.Add(this);
    }

    public void OnGrabbed(GrabBehavior grabber)
    {
        this.grabber = grabber;
        if (syncOnGrabbed)
        {
            sync.Sync();
        }
    }

    public void OnReleased()
    {
        // Release is gated by syncOnGrabbed too, so that one flag covers both grab and release
        // syncs.
        grabber = null;
        if (syncOnGrabbed)
        {
            sync.Sync();
        }
    }

    public static List<Grabbable> all = new List<Grabbable>();
    private void OnDestroy()
    {
        all.Remove(this);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (syncOnCollision)
        {
            sync.Sync();
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (syncOnCollision)
        {
            sync.Sync();
        }
    }
}
