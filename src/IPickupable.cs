/*
 * The empty default bodies let an item implement only the callbacks it needs.
 */
using UnityEngine;

public interface IPickupable
{
    void Interact(bool isMine) { }
    void PickedUp() { }
    void Dropped() { }

    void Spent() { }
}
