/*
 * A carried shotgun. Interact fans rays out from the barrel, damages every IDamageable they pass
 * through, then plays the shot sound and a muzzle flash. Start records the barrel's rest pose,
 * which each shot rotates from and then restores.
 */
using UnityEngine;

public class Shotgun : Pickupable, IPickupable
{
    [SerializeField] GameObject barrel;
    [SerializeField] float angle = 30f;
    [SerializeField] int bullets = 3;
    [SerializeField] GameObject muzzleflashPrefab;

    Vector3 barrelNormalPos;
    Vector3 barrelNormalEulers;

    private void Start()
    {
        barrelNormalPos = barrel.transform.localPosition;
        barrelNormalEulers = barrel.transform.localEulerAngles;
    }

    public void Interact(bool isMine)
    {
        // Only the owner's copy casts rays, but every copy plays the sound and the flash.
        if (isMine)
        {
            // Rays start at -angle/bullets and step by angle/bullets, so with 30 and 3 they point
            // at -10, 0 and +10 degrees around the rest yaw.
            float stepAngle = -angle / bullets;
            float rayAngle = stepAngle;
            for (int i = 0; i < bullets; i++)
            {
                Vector3 rotation = barrelNormalEulers;
                rotation.y += rayAngle;

                barrel.transform.localRotation = Quaternion.Euler(rotation);

                // RaycastAll reaches 50 units, so one ray can hit several targets, and a target
                // crossed by several rays takes damage once per ray.
                RaycastHit[] hitResults = Physics.RaycastAll(barrel.transform.position, barrel.transform.forward, 50);

                if (hitResults.Length > 0)
                {
                    foreach (RaycastHit hit in hitResults)
                    {
                        IDamageable dmg = hit.collider.gameObject.GetComponent<IDamageable>();
                        if (dmg != null)
                        {
                            dmg.TakeDamage();
                        }
                    }
                }

                rayAngle += (angle / bullets);
            }
            barrel.transform.localPosition = barrelNormalPos;
            barrel.transform.localRotation = Quaternion.Euler(barrelNormalEulers);
        }
        audioSrc.PlayOneShot(audioSrc.clip);
        Muzzleflash();         
    }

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

    public new void Spent()
    {

    }

    public void Muzzleflash()
    {
        // The flash object is destroyed after one second.
        Destroy(Instantiate(muzzleflashPrefab, barrel.transform.position, Quaternion.LookRotation(barrel.transform.forward)), 1f);
    }
}
