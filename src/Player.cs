/*
 * Represents a connected player and the character spawned for them. The server creates the
 * character and spawns it under the player's owner. The owning client then asks the server to
 * broadcast that character reference to all observers, buffered so that clients joining later also
 * receive it. Once the reference is set, the owner sends its local name to the server. The server
 * stores it in the synced username and relays it to every copy of the character.
 */
using FishNet.Object;
using FishNet.Object.Synchronizing;
using System.Collections.Generic;
using UnityEngine;

public class Player : NetworkBehaviour
{
    public static Player networkPlayer;
    [SyncVar]
    public string username;
    public Character character;
    public Character charPrfb;
    public float score;

    public override void OnStartServer()
    {
        base.OnStartServer();
        character = Instantiate(charPrfb.gameObject).GetComponent<Character>();
        Spawn(character.gameObject, Owner);
    }
    public override void OnStartClient()
    {
        base.OnStartClient();
        if (!IsOwner)
        {
            return;
        }
        networkPlayer = this;
        SetupFromServer();
    }
    public override void OnStopServer()
    {
        base.OnStopServer();
        GameManager.Instance.players.Remove(this);
    }
    [ServerRpc]
    public void SetupFromServer()
    {
        // Runs on the server, where character was assigned in OnStartServer, and passes it to
        // observers.
        SetupCharacter(character);
    }
    [ObserversRpc(BufferLast = true)]
    public void SetupCharacter(Character newCharacter)
    {
        if(!newCharacter)
        {
            Debug.LogError($"{LocalConnection}did not have a refference to their character");
            return;
        }
        character = newCharacter;
        if (IsOwner)
        {
            string name = PlayerManager.Instance.PlayerName;
            ChangeUserName(name);
            CameraFollow.Instance.SetTarget(character.transform);
        }
    }
    private void Update()
    {
        if(character)
        {
            // Resends every frame while the local name differs from the synced username, so name
            // edits propagate until the SyncVar catches up.
            if (PlayerManager.Instance.PlayerName != username && IsOwner)
            {
                string name = PlayerManager.Instance.PlayerName;
                ChangeUserName(name);
            }
        }
    }
    [ServerRpc]
    public void ChangeUserName(string newName)
    {
        username = newName;
        ChangeCharacterName(newName);
    }
    [ObserversRpc]
    public void ChangeCharacterName(string name)
    {
        character.SetName(name);
    }
}
