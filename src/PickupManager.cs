using System;
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    public static PickupManager instance;

    public GameObject[] pickupables;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Hierarchy order defines the indexes, so every client must have the same children in the
        // same order. Taken before anything is picked up and moved out of the hierarchy.
        pickupables = Array.ConvertAll(GetComponentsInChildren<Pickupable>(), p => p.gameObject);
    }

    public int GetIndexOfPickupable(GameObject item)
    {
        int index = Array.IndexOf(pickupables, item);
        if (index < 0)
            throw new ArgumentException(item.name + " is not held by the PickupManager");
        return index;
    }

    public GameObject GetPickupableWithIndex(int index)
    {
        return pickupables[index];
    }
}
