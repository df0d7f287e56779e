/*
 * Keeps a server-side list of held item prefabs, capped at maxInventorySlots. Picking up a world
 * item maps it to a prefab by identifier and destroys the world copy. The first entry counts as
 * the selected item.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class Inventory : NetworkBehaviour
{
    [Header("Inventory Information")]
    public List<GameObject> inventory = new List<GameObject>();
    [SerializeField] private int maxInventorySlots = 4;

    [Header("Small Item Prefabs")]
    [SerializeField] private GameObject testItemPrefab;

    [Command(requiresAuthority = false)]
    public void CmdAddItem(GameObject worldItem)
    {
        // With the default of 4, a fifth pickup is logged and ignored, and the world item stays in
        // place.
        if (inventory.Count >= maxInventorySlots)
        {
            Debug.Log("Inventory is full");
            return;
        }
        SmallObject smallObject = worldItem.GetComponent<SmallObject>();
        // Items without a SmallObject component are ignored without a log.
        if (smallObject != null)
        {
            GameObject itemPrefab = CompareWorldItemToPrefabs(smallObject);
            if (itemPrefab)
            {
                inventory.Add(itemPrefab);
                NetworkServer.Destroy(worldItem);
                Destroy(worldItem);
            }
            else Debug.LogError($"inventory prefabs cannot identify name from {worldItem.name}");
        }
    }

    [Command(requiresAuthority = false)]
    public void CmdRemoveFirstItem()
    {
        if (inventory.Count <= 0)
        {
            Debug.Log("RemoveFirstItem called but there is no items in inventory.");
            return;
        }
        // Removes index 0, which shifts the rest forward so the next item becomes the selected
        // one.
        inventory.Remove(inventory[0]);
    }

    public GameObject GetCurrentSelectedObject()
    {
        if (inventory.Count == 0)
        {
            return null;
        }
        return inventory[0];
    }

    private GameObject CompareWorldItemToPrefabs(SmallObject smallObject)
    {
        // Only "TestItem" maps to a prefab; any other identifier returns null and triggers the
        // error log.
        if (smallObject.IdentifierName == "TestItem")
        {
            return testItemPrefab;
        }
        else return null;
    }
}
