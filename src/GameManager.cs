/*
 * Networked singleton, set in Awake, that holds a synced start flag and player list for other
 * code. Its Update does no work on either side.
 */
using FishNet.Connection;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;

public class GameManager : NetworkBehaviour
{
    public static GameManager Instance { get; private set; }

    [SyncVar]
    public bool canStart = false;
    [SyncObject]
    public readonly SyncList<Player> players = new SyncList<Player>();
    private void Update()
    {
        if (!IsServer)
        {
            return;
        }
    }
    public override void Awake()
    {
        base.Awake();
        Instance = this;
    }
}
