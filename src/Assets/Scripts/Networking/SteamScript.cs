using Steamworks;
using UnityEngine;

//Keeps the Steam lobby that this game is in
public class SteamScript : MonoBehaviour
{
    public CSteamID currentLobby;

    public void LeaveLobby()
    {
        if (currentLobby.m_SteamID == 0)
        {
            return;
        }

        SteamMatchmaking.LeaveLobby(currentLobby);
        currentLobby = new CSteamID();
    }
}
