/*
 * Runs a single Mirror network manager that survives scene loads and ties the lobby, the game
 * scene and the Steam lobby together. While players ready up in the lobby, the server collects
 * their connections and switches to the game scene once the ready count equals the player count.
 * After a scene change, clients report readiness by netId, and those flags start empty again on
 * each change. Disconnects on either side send the local player back to the main menu, and the
 * host or local player also leaves the Steam lobby through SteamScript.
 */
using Mirror;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CustomNetworkManager : NetworkManager
{
    public static CustomNetworkManager Instance { get; private set; }

    [Scene]
    public string lobbyScene;
    [Scene]
    public string gameScene;
    [Scene]
    public string mainMenuScene;
    private SteamScript _steamScript;

    /// <summary>
    /// Connections that have readied up. Its count is compared with numPlayers to decide when to
    /// load the game scene.
    /// </summary>
    private readonly List<NetworkConnection> readyPlayers = new List<NetworkConnection>();
    /// <summary>
    /// Scene-ready flags keyed by player netId. They are cleared on every server scene change so
    /// flags from an earlier scene don't carry over.
    /// </summary>
    private readonly Dictionary<uint, bool> clientSceneReadyStates = new Dictionary<uint, bool>();

    private void Awake()
    {
        _steamScript = GetComponent<SteamScript>();
        // The first instance becomes the singleton and persists across loads. Any later instance
        // is destroyed, so Instance keeps pointing at one manager.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.LogError("Found more than one Network Manager instance in the scene.");
            Destroy(gameObject);
        }
    }

    public void OnServerInitialized()
    {
        Debug.Log("Server Initialized");
    }

    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        base.OnServerAddPlayer(conn);
        Debug.Log($"SERVER: Player joined with ID: {conn.connectionId}");
    }

    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        // Removing the connection first keeps the lobby ready count from including a player who
        // has left.
        readyPlayers.Remove(conn);
        Debug.Log("Server was disconnected");

        if (conn.identity != null)
        {
            clientSceneReadyStates.Remove(conn.identity.netId);
            DisconnectClient(conn);
        }

        base.OnServerDisconnect(conn);
    }

    public override void OnClientDisconnect()
    {
        Debug.Log("Client was disconnected");
        ReturnToMainMenu();
        base.OnClientDisconnect();
    }

    public void DisconnectHost()
    {
        if (!NetworkServer.active) return;
        Debug.Log("Host is disconnecting - shutting down server");

        // Only connections already marked ready are disconnected one by one. The main-menu return
        // is requested before StopHost tears the host down.
        foreach (var conn in NetworkServer.connections.Values)
        {
            if (conn != null && conn.isReady)
            {
                Debug.Log("disconnect client from DisconnectHost");
                DisconnectClient(conn);
            }
        }

        ReturnToMainMenu();
        StopHost();
        _steamScript?.LeaveLobby();
    }

    public void DisconnectClient(NetworkConnection conn)
    {
        if (conn != null && conn.isReady)
        {
            Debug.Log($"Disconnecting client: {conn.identity.netId}...");
            conn.Disconnect();

            // When the dropped connection is this machine's own player, this machine also leaves
            // its Steam lobby.
            if (conn.identity.isLocalPlayer)
            {
                _steamScript?.LeaveLobby();
            }
        }
    }

    public override void OnServerSceneChanged(string sceneName)
    {
        base.OnServerSceneChanged(sceneName);
        clientSceneReadyStates.Clear();
    }

    private void ReturnToMainMenu()
    {
        // With a local player, the player's PlayerSceneHandler does the scene change. If that
        // handler is absent, nothing loads here. Without a local player, mainMenuScene is loaded
        // directly.
        NetworkIdentity localPlayer = NetworkClient.localPlayer;
        if (localPlayer != null)
        {
            var sceneHandler = localPlayer.GetComponent<PlayerSceneHandler>();
            sceneHandler?.GoToMainMenu();
            return;
        }

        Debug.Log($"Could not find Player Scene Handler");
        SceneManager.LoadScene(mainMenuScene);
    }

    [Server]
    public void SetPlayerReady(NetworkConnection conn, bool isReady)
    {
        if (isReady)
        {
            readyPlayers.Add(conn);
            Debug.Log($"Player {conn.identity.netId} has readied up. Waiting for: {readyPlayers.Count}/{numPlayers} players to ready up.");
        }
        else
        {

            readyPlayers.Remove(conn);
            Debug.Log($"Player {conn.identity.netId} has unreadied up. Waiting for: {readyPlayers.Count}/{numPlayers} players to ready up.");
        }
        CheckAllPlayersReady();
    }

    [Server]
    private void CheckAllPlayersReady()
    {
        // Example: with 3 players, the second ready call gives 2/3 and nothing happens, while the
        // third gives 3/3 and loads gameScene. The numPlayers > 0 check keeps an empty server from
        // matching 0 == 0.
        if (readyPlayers.Count == numPlayers && numPlayers > 0)
        {
            Debug.Log("All players ready. Loading game scene.");
            ServerChangeScene(gameScene);
        }
    }

    [Server]
    public void MarkClientSceneReady(uint netId)
    {
        clientSceneReadyStates[netId] = true;
        Debug.Log($"Client {netId} reported scene ready.");
    }

    [Server]
    public bool IsClientReady(uint netId)
    {
        // Unknown netIds, including any cleared by a scene change, report false.
        return clientSceneReadyStates.TryGetValue(netId, out bool ready) && ready;
    }
}
