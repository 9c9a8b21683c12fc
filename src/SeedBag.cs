/*
 * A seed bag item that does nothing when used. Its public methods implement IPickupable, so calls
 * through the interface reach them instead of the empty defaults; they toggle physics and play the
 * pickup sound.
 */
using UnityEngine;

public class SeedBag : Pickupable, IPickupable
{
    public void Interact(bool isMine)
    {
     
    }

    public new void PickedUp()
    {
        Debug.Log("Picked up!");
        ToggleRigidbody(true);
        if (rb != null)
        {
            rb.transform.localPosition = Vector3.zero;
        }
        audioSrc.PlayOneShot(pickupSound);
    }
    public new void Dropped()
    {
        Debug.Log("Dropped!");
        ToggleRigidbody(false);
    }

    public new void Spent()
    {

    }
}
