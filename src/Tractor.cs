using UnityEngine;

/// <summary>
/// Carried at the foot slot, where PlayerController steers it like a vehicle; its KillTrigger rides
/// on it.
/// </summary>
public class Tractor : Pickupable, IPickupable
{
    public new void PickedUp()
    {
        Debug.Log("Picked up!");
        audioSrc.PlayOneShot(pickupSound);
        ToggleRigidbody(true);
    }
    public new void Dropped()
    {
        Debug.Log("Dropped!");
        ToggleRigidbody(false);
    }
}
