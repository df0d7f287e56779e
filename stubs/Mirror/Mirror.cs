// Stand-in for Mirror, written for this project: a host in one process, no transport, no weaver;
// commands and RPCs run at once, SyncVar hooks at the end of each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror;

public class CommandAttribute : Attribute
{
    public bool requiresAuthority = true;
}

public class ClientRpcAttribute : Attribute { }

public class ServerAttribute : Attribute { }

public class SceneAttribute : Attribute { }

public class SyncVarAttribute : Attribute
{
    public string hook;
}

public class NetworkIdentity : MonoBehaviour
{
    public uint netId { get; internal set; }
    public bool isServer => NetworkServer.active && NetworkServer.spawned.Contains(this);
    public bool isLocalPlayer => NetworkClient.localPlayer == this;
}

public class NetworkBehaviour : MonoBehaviour
{
    [NonSerialized] object[] syncVarValues;

    NetworkIdentity netIdentity => GetComponentInParent<NetworkIdentity>();
    public bool isServer => netIdentity && netIdentity.isServer;
    public bool isLocalPlayer => netIdentity && netIdentity.isLocalPlayer;

    public virtual void OnStartServer() { }

    internal void CallSyncVarHooks()
    {
        FieldInfo[] fields = Serializer.Fields(GetType()).Where(f => f.IsDefined(typeof(SyncVarAttribute))).ToArray();
        object[] values = fields.Select(f => f.GetValue(this)).ToArray();
        for (int i = 0; syncVarValues != null && i < fields.Length; i++)
        {
            string hook = fields[i].GetCustomAttribute<SyncVarAttribute>().hook;
            if (hook != null && !Equals(syncVarValues[i], values[i])) Send(hook, syncVarValues[i], values[i]);
        }
        syncVarValues = values;
    }
}

public class NetworkConnection
{
    internal bool disconnecting;
    public int connectionId { get; internal set; }
    public bool isReady { get; internal set; }
    public NetworkIdentity identity { get; internal set; }

    public void Disconnect()
    {
        isReady = false;
        disconnecting = true;
    }
}

public class NetworkConnectionToClient : NetworkConnection { }

public static class NetworkClient
{
    public static NetworkIdentity localPlayer { get; internal set; }
}

public static class NetworkServer
{
    internal static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();
    internal static NetworkManager manager;
    static uint nextNetId;
    public static bool active { get; internal set; }
    public static Dictionary<int, NetworkConnectionToClient> connections { get; } = new Dictionary<int, NetworkConnectionToClient>();

    public static void Spawn(GameObject obj)
    {
        NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
        identity.netId = ++nextNetId;
        spawned.Add(identity);
        foreach (NetworkBehaviour behaviour in obj.GetComponentsInChildren<NetworkBehaviour>())
        {
            behaviour.OnStartServer();
            behaviour.CallSyncVarHooks();
        }
    }

    public static void Destroy(GameObject obj)
    {
        spawned.Remove(obj.GetComponent<NetworkIdentity>());
        UnityEngine.Object.Destroy(obj);
    }

    public static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
    {
        conn.identity = player.GetComponent<NetworkIdentity>();
        if (conn.connectionId == 0) NetworkClient.localPlayer = conn.identity;
        Spawn(player);
    }

    internal static void EndOfFrame()
    {
        foreach (NetworkConnectionToClient conn in connections.Values.Where(c => c.disconnecting).ToArray())
        {
            connections.Remove(conn.connectionId);
            manager.OnServerDisconnect(conn);
        }
        spawned.RemoveAll(identity => !identity);
        foreach (NetworkBehaviour behaviour in spawned.SelectMany(i => i.GetComponentsInChildren<NetworkBehaviour>()).ToArray())
            if (behaviour) behaviour.CallSyncVarHooks();
    }

    internal static void Reset()
    {
        active = false;
        connections.Clear();
        spawned.Clear();
        NetworkClient.localPlayer = null;
        manager = null;
        nextNetId = 0;
    }
}

public class NetworkManager : MonoBehaviour
{
    public GameObject playerPrefab;
    public int numPlayers => NetworkServer.connections.Values.Count(c => c.identity);

    public void StartHost()
    {
        NetworkServer.active = true;
        NetworkServer.manager = this;
        foreach (NetworkIdentity identity in GameObject.Active<NetworkIdentity>()) NetworkServer.Spawn(identity.gameObject);
        ConnectClient();
    }

    // Stand-in call: one more client connects and asks for its player; the first is the host's own.
    public NetworkConnectionToClient ConnectClient()
    {
        var conn = new NetworkConnectionToClient { connectionId = NetworkServer.connections.Keys.DefaultIfEmpty(-1).Max() + 1, isReady = true };
        NetworkServer.connections[conn.connectionId] = conn;
        OnServerAddPlayer(conn);
        return conn;
    }

    /// <summary>
    /// Only clears the connections and the local player; Mirror's StopHost also shuts the server
    /// down, unspawning the objects it spawned.
    /// </summary>
    public void StopHost()
    {
        NetworkServer.active = false;
        NetworkServer.connections.Clear();
        NetworkClient.localPlayer = null;
        OnClientDisconnect();
    }

    public void ServerChangeScene(string newSceneName)
    {
        // Loads the scene and calls OnServerSceneChanged at once; Mirror loads asynchronously and
        // calls OnServerSceneChanged only after loading finishes.
        SceneManager.LoadScene(newSceneName);
        OnServerSceneChanged(newSceneName);
    }

    /// <summary>
    /// Instantiates the prefab where it was saved; Mirror's default places the player at a start
    /// position when the manager has one.
    /// </summary>
    public virtual void OnServerAddPlayer(NetworkConnectionToClient conn) => NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));

    public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        if (conn.identity) NetworkServer.Destroy(conn.identity.gameObject);
    }

    public virtual void OnClientDisconnect() { }

    public virtual void OnServerSceneChanged(string sceneName) { }
}
