using UnityEngine;

//A room of the dungeon, shown or hidden as a whole by the DungeonHandler
public class RoomHandler : MonoBehaviour
{
    public void HideRoom()
    {
        SetRenderersEnabled(false);
    }

    public void RevealRoom()
    {
        SetRenderersEnabled(true);
    }

    private void SetRenderersEnabled(bool isEnabled)
    {
        foreach (Renderer roomRenderer in GetComponentsInChildren<Renderer>())
        {
            roomRenderer.enabled = isEnabled;
        }
    }
}
