// Stand-in for FishNet, which no registry serves. No network is rebuilt: the one process is server
// and client at once, as FishNet's host mode is. RPCs run in place; SyncVar OnChange callbacks are
// called after each frame for the values that changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;

namespace FishNet
{
    public static class InstanceFinder
    {
        public static ServerManager ServerManager => NetworkManager.Instance.ServerManager;
        public static ClientManager ClientManager => NetworkManager.Instance.ClientManager;
    }
}

namespace FishNet.Connection
{
    public class NetworkConnection
    {
        public readonly int ClientId;
        public NetworkConnection(int clientId) => ClientId = clientId;
        public override string ToString() => $"Connection {ClientId} ";
    }
}

namespace FishNet.Managing
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Instance;
        public readonly ServerManager ServerManager = new ServerManager();
        public readonly ClientManager ClientManager = new ClientManager();
        void Awake() => Instance = this;
    }

    public class ServerManager
    {
        public bool StartConnection() => ManagedObjects.StartServer();
    }

    public class ClientManager
    {
        public bool StartConnection() => ManagedObjects.StartClient();
    }

    // Names the player prefab that is spawned, owned by its connection, for the client that connects.
    public class PlayerSpawner : MonoBehaviour
    {
        public GameObject playerPrefab;
    }

    public class TimeManager
    {
        /// <summary>
        /// Fixed at 50 ticks per second with one tick per frame, matching the 0.02 step of Time;
        /// FishNet reads its tick rate from the TimeManager's settings.
        /// </summary>
        public uint Tick => (uint)Time.frameCount;
        public int TickRate => 50;
        public double TimePassed(uint currentTick, uint previousTick) => ((double)currentTick - previousTick) / TickRate;
    }
}

namespace FishNet.Managing.Object
{
    // The spawned network objects of this process, acting as server and client at once.
    public static class ManagedObjects
    {
        internal static bool serverStarted;
        internal static NetworkConnection client;
        static readonly List<FishNet.Object.NetworkBehaviour> spawned = new List<FishNet.Object.NetworkBehaviour>();
        static readonly Dictionary<(FishNet.Object.NetworkBehaviour, FieldInfo), object> synced = new Dictionary<(FishNet.Object.NetworkBehaviour, FieldInfo), object>();

        static List<FishNet.Object.NetworkBehaviour> Tree(GameObject g) =>
            g.components.OfType<FishNet.Object.NetworkBehaviour>().Concat(g.transform.children.SelectMany(c => Tree(c.gameObject))).ToList();

        // The scene's network objects are spawned when the server starts.
        internal static bool StartServer()
        {
            if (serverStarted) return true;
            serverStarted = true;
            foreach (GameObject g in Engine.objects.Where(g => !g.transform.parent && Tree(g).Count > 0).ToList()) Spawn(g, null);
            return true;
        }

        internal static bool StartClient()
        {
            if (!serverStarted)
            {
                Debug.Log("No server answered: the client is not connected.");
                return false;
            }
            if (client != null) return true;
            client = new NetworkConnection(0);
            foreach (var nb in spawned.ToList()) nb.OnStartClient();
            PlayerSpawner spawner = NetworkManager.Instance.GetComponent<PlayerSpawner>();
            if (spawner) Spawn(UnityEngine.Object.Instantiate(spawner.playerPrefab), client);
            return true;
        }

        internal static void Spawn(GameObject g, NetworkConnection owner)
        {
            var tree = Tree(g).Where(nb => !nb.IsSpawned).ToList();
            foreach (var nb in tree)
            {
                nb.IsSpawned = true;
                nb.Owner = owner;
                spawned.Add(nb);
            }
            foreach (var nb in tree) nb.OnStartServer();
            if (client != null) foreach (var nb in tree) nb.OnStartClient();
        }

        internal static void Despawn(GameObject g)
        {
            var tree = Tree(g).Where(nb => nb.IsSpawned).ToList();
            if (tree.Count == 0) return;
            foreach (var nb in tree) Stop(nb, true);
            UnityEngine.Object.Destroy(g);
        }

        static void Stop(FishNet.Object.NetworkBehaviour nb, bool despawn)
        {
            nb.IsSpawned = false;
            spawned.Remove(nb);
            if (client != null) nb.OnStopClient();
            if (despawn) nb.OnDespawnServer(nb.Owner);
            nb.OnStopServer();
        }

        internal static void StopAll()
        {
            foreach (var nb in spawned.ToList()) Stop(nb, false);
            serverStarted = false;
            client = null;
            synced.Clear();
        }

        // Compares each spawned behaviour's SyncVars that name an OnChange method with their last
        // values, and calls it for each side that runs here.
        internal static void CheckSyncVars()
        {
            foreach (var nb in spawned.ToList())
                foreach (FieldInfo f in nb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    string onChange = f.GetCustomAttribute<SyncVarAttribute>()?.OnChange;
                    if (onChange == null || !nb) continue;
                    object next = f.GetValue(nb);
                    object prev = synced.TryGetValue((nb, f), out object last) ? last
                        : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null;
                    if (Equals(prev, next)) continue;
                    synced[(nb, f)] = next;
                    MethodInfo m = nb.GetType().GetMethod(onChange, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (serverStarted) m.Invoke(nb, new[] { prev, next, true });
                    if (client != null) m.Invoke(nb, new[] { prev, next, false });
                }
        }
    }
}

namespace FishNet.Object
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        static readonly TimeManager timeManager = new TimeManager();
        public NetworkConnection Owner { get; internal set; }
        public bool IsSpawned { get; internal set; }
        public bool IsServer => ManagedObjects.serverStarted;
        public bool IsOwner => Owner != null && Owner == ManagedObjects.client;
        public NetworkConnection LocalConnection => ManagedObjects.client;
        public TimeManager TimeManager => timeManager;

        public virtual void Awake() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnDespawnServer(NetworkConnection connection) { }

        public void Spawn(GameObject go, NetworkConnection ownerConnection = null) => ManagedObjects.Spawn(go, ownerConnection);
        public void Despawn(GameObject go) => ManagedObjects.Despawn(go);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        /// <summary>
        /// Never checked here, so a call from a non-owner runs like any other; FishNet drops such a
        /// ServerRpc when RequireOwnership is true.
        /// </summary>
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ObserversRpcAttribute : Attribute
    {
        public bool BufferLast, ExcludeServer;
    }
}

namespace FishNet.Object.Synchronizing
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string OnChange;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncObjectAttribute : Attribute { }

    /// <summary>
    /// A plain List here: changes are neither tracked nor sent and no change callback fires, unlike
    /// FishNet's SyncList.
    /// </summary>
    public class SyncList<T> : List<T> { }
}
