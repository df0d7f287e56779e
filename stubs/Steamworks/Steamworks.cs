// Stand-in for Steamworks.NET, written for this project: no Steam client.
using UnityEngine;

namespace Steamworks;

public struct CSteamID
{
    public ulong m_SteamID;
    public CSteamID(ulong id) => m_SteamID = id;
    public override string ToString() => m_SteamID.ToString();
}

public static class SteamMatchmaking
{
    public static void LeaveLobby(CSteamID steamIDLobby) => Debug.Log($"Steam: left lobby {steamIDLobby}");
}
