using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NetworkTests : DungeonTest
{
    private CustomNetworkManager Manager => Scene.NetworkManager;
    private static string ActiveScene => SceneManager.GetActiveScene().name;

    [Fact]
    public void OneManagerHostsAndCountsThePlayersThatJoin()
    {
        var second = new GameObject("Second Network Manager");
        second.AddComponent<CustomNetworkManager>();
        Assert.False(second);
        Assert.Contains("Error: Found more than one Network Manager instance in the scene.", Log);
        Assert.Same(Manager, CustomNetworkManager.Instance);
        StartHost();
        Manager.ConnectClient();
        Assert.Contains("SERVER: Player joined with ID: 0", Log);
        Assert.Contains("SERVER: Player joined with ID: 1", Log);
        Assert.Equal(2, Manager.numPlayers);
    }

    [Fact]
    public void GameSceneLoadsOnceEveryPlayerIsReady()
    {
        StartHost();
        NetworkConnectionToClient host = NetworkServer.connections[0], client = Manager.ConnectClient();
        Manager.SetPlayerReady(host, true);
        Manager.SetPlayerReady(host, false);
        Manager.SetPlayerReady(client, true);
        Assert.NotEqual("Game", ActiveScene);
        Manager.MarkClientSceneReady(host.identity.netId);
        Manager.SetPlayerReady(host, true);
        Assert.Equal("Game", ActiveScene);
        Assert.False(Manager.IsClientReady(host.identity.netId));
        Manager.StopHost();
        Manager.SetPlayerReady(host, false);
        Assert.Equal("MainMenu", ActiveScene);
    }

    [Fact]
    public void OnlyAMarkedClientIsSceneReady()
    {
        StartHost();
        Manager.MarkClientSceneReady(5);
        Assert.True(Manager.IsClientReady(5));
        Assert.False(Manager.IsClientReady(6));
    }

    [Fact]
    public void ALeavingClientLosesItsPlayerAndItsReadiness()
    {
        StartHost();
        NetworkConnectionToClient client = Manager.ConnectClient();
        GameObject clientPlayer = client.identity.gameObject;
        uint clientId = client.identity.netId;
        Manager.SetPlayerReady(client, true);
        Manager.MarkClientSceneReady(clientId);
        client.Disconnect();
        PlayerLoop.Frame();
        Assert.False(clientPlayer);
        Assert.Equal(1, Manager.numPlayers);
        Assert.False(Manager.IsClientReady(clientId));
        Manager.SetPlayerReady(NetworkServer.connections[0], true);
        Assert.Equal("Game", ActiveScene);
    }

    [Fact]
    public void LeavingHostDisconnectsClientsReturnsToTheMainMenuAndLeavesTheLobby()
    {
        Manager.DisconnectHost();
        Assert.DoesNotContain("Host is disconnecting", Log);
        StartHost();
        NetworkConnectionToClient client = Manager.ConnectClient();
        Manager.GetComponent<SteamScript>().currentLobby = new CSteamID(42);
        Manager.DisconnectHost();
        Assert.False(client.isReady);
        Assert.Contains($"Disconnecting client: {client.identity.netId}", Log);
        Assert.True(Log.IndexOf("Loaded scene MainMenu") < Log.IndexOf("Could not find Player Scene Handler"));
        Assert.False(NetworkServer.active);
        Assert.Contains("Steam: left lobby 42", Log);
    }

    [Fact]
    public void DisconnectedClientReturnsToTheMainMenuWithOrWithoutAPlayer()
    {
        Manager.OnClientDisconnect();
        Assert.Contains("Could not find Player Scene Handler", Log);
        Assert.Equal("MainMenu", ActiveScene);
        StartHost();
        SceneManager.LoadScene("Game");
        Manager.OnClientDisconnect();
        Assert.Equal("MainMenu", ActiveScene);
        Assert.Equal(Log.IndexOf("Could not find"), Log.LastIndexOf("Could not find"));
    }
}
