/*
 * Keeps a static list of target transforms on the server: each target adds itself when the server
 * starts it and removes itself on despawn or server stop.
 */
using FishNet.Connection;
using FishNet.Object;
using System.Collections.Generic;
using UnityEngine;

public class MissileTarget : NetworkBehaviour
{
    public static List<Transform> allTargets = new List<Transform>();
    public override void OnStartServer()
    {
        base.OnStartServer();
        allTargets.Add(transform);
    }
    public override void OnDespawnServer(NetworkConnection connection)
    {
        base.OnDespawnServer(connection);
        allTargets.Remove(transform);
    }
    public override void OnStopServer()
    {
        base.OnStopServer();
        // List.Remove on an entry already removed at despawn just returns false, so both callbacks
        // can run.
        allTargets.Remove(transform);
    }
}
