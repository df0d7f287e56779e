using System.Collections.Generic;
using UnityEngine;

//This class is for handling rooms of the dungeon, basically any gameobject that needs to be checked every couple of seconds or minutes can be included here. For example if I would want to have destroyable objects, I could call them each a couple of seconds and check for their status
public class DungeonHandler : MonoBehaviour
{
    [SerializeField] private RoomHandler[] rooms;
    
    private void Start()
    {
        if (rooms.Length != 0)
        {
            // Every room starts hidden until something reveals it.
            HideEachRoom();
        }
    }
    
    private void HideEachRoom()
    {
        foreach (var room in rooms)
        {
            room.HideRoom();
        }
    }

    /// <summary>
    /// Rooms in currentRooms are left in their present state and are not revealed here.
    /// </summary>
    public void HideAllButCurrentRooms(List<RoomHandler> currentRooms)
    {
        foreach (var room in rooms)
        {
            if (!currentRooms.Contains(room))
            {
                room.HideRoom();
            }
        }
    }

    /// <summary>
    /// Entries in roomsToReveal that are not in this handler's rooms array are ignored.
    /// </summary>
    public void RevealCurrentRooms(List<RoomHandler> roomsToReveal)
    {
        foreach (var room in rooms)
        {
            if (roomsToReveal.Contains(room))
            {
                room.RevealRoom();
            }
        }
    }
}
