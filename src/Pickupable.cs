using UnityEngine;

/// <summary>
/// Pickup sounds need an AudioSource, so Unity adds one when the component is attached.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public abstract class Pickupable : MonoBehaviour
{
    public enum PickupableType
    {
        foot,
        hand,
        back
    }

    public PickupableType type;

    //Note: No need to RPC this because its handeled by the item's owner
    public Rigidbody rb;

    public AudioClip pickupSound;
    public AudioSource audioSrc { get; private set; }

    private void Awake()
    {
        audioSrc = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Items start as free physics bodies lying in the world.
        ToggleRigidbody(false);
    }

    public void ToggleRigidbody(bool pickedUp)
    {
        if(rb != null)
        {
            // While carried the body is kinematic and still, so it follows the slot it is parented
            // to.
            if (pickedUp)
            {
                rb.isKinematic = true;
                rb.useGravity = false;
                rb.velocity = Vector3.zero;
            }
            else
            {
                rb.isKinematic = false;
                rb.useGravity = true;
            }
        }
    }
}
