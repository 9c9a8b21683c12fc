/*
 * Drives one farmer. Only the owning client reads input, moves through the CharacterController
 * with its own gravity, and turns button presses into RPCs. Pick-up, drop, interact and damage run
 * as RPCs on every client, so each copy parents the same item to the same slot and fires the same
 * item callbacks. Items are identified across clients by their PickupManager index. On death, each
 * client spawns a local ragdoll, while the owner drops its item, asks its InGameController for a
 * respawn and destroys the networked farmer.
 */
using Photon.Pun;
using UnityEngine;

public class PlayerController : MonoBehaviour, IDamageable
{
    [SerializeField] private float moveSpeed = 10f;
    [SerializeField] private float rotateSpeed = 40f;

    InGameController controller;
    /// <summary>
    /// The held item's IPickupable, paired with pickupItem as its GameObject. Both are set in
    /// RPC_PickUp and cleared in RPC_Drop.
    /// </summary>
    IPickupable carriedItem;
    Animator anim;

    PhotonView pv;

    public GameObject ragdollPrefab;

    [Header("Item Slots")]
    [SerializeField] GameObject footSlot;
    [SerializeField] GameObject handSlot;
    [SerializeField] GameObject backSlot;

    private GameObject pickupItem;

    public GameObject gridBase;

    private ControllerMapping controllerMapping;

    [SerializeField] CharacterController characterController;

    /// <summary>
    /// Stops a second RPC_TakeDamage, for example from several shotgun rays, from running the death
    /// twice.
    /// </summary>
    bool died;

    private bool isGrounded;
    Vector3 gravityDirection;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        pv = GetComponent<PhotonView>();

        // Input exists only on the owner. Update returns early on other copies, so they never
        // touch controllerMapping.
        if (pv.IsMine)
        {
            controllerMapping = new ControllerMapping();
            controllerMapping.Farmer.Enable();
        }
        
    }

    private void OnDestroy()
    {
        // Releases the local farmer's input, so farmers knocked out and respawned leave none enabled.
        if (controllerMapping != null)
            controllerMapping.Farmer.Disable();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Keeps the local client's controller, which is used to respawn after death.
        foreach(InGameController g in FindObjectsOfType<InGameController>())
        {
            if (g.isMine)
            {
                controller = g;
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!pv.IsMine)
            return;

        MoveCharacter(ReadControls());
        UpdateAnimations(ReadControls());

        if (controllerMapping.Farmer.PickUpAndDrop.WasPressedThisFrame())
            TryPickUpOrDrop();

        if (controllerMapping.Farmer.InteractAndShoot.WasPressedThisFrame())
            TryInteractOrShoot();
    }

    private void TryInteractOrShoot()
    {
        Debug.Log("Interacting or BLAM BLAMS");
        if(carriedItem != null)
        {
            // Each client's RPC_Interact passes its own pv.IsMine to the item, so only the owner's
            // copy acts as the shooter.
            pv.RPC("RPC_Interact", RpcTarget.AllBuffered, pv.IsMine); //Tell everyone to do this RPC to start interacting.
        }
    }

    private void TryPickUpOrDrop()
    {
        Debug.Log("Picking up or Dropping");
        if (carriedItem != null)
        {
            if(pickupItem != null)
            {
                try
                {
                    // Drops the item at its current world position.
                    pv.RPC("RPC_Drop", RpcTarget.AllBuffered, pickupItem.transform.position);
                }
                catch
                {

                }
            }
        }
        else
        {
            //Check the surrounding circle for items.
            RaycastHit[] sphereCastArray = Physics.SphereCastAll(transform.position, 1f, transform.forward, 0);
            // The cast has zero distance, so its hits are colliders inside the one-unit sphere at
            // the farmer's position.
            if (sphereCastArray.Length > 0)
            {
                foreach (RaycastHit hit in sphereCastArray)
                {
                    if (hit.collider.gameObject.GetComponent<IPickupable>() != null)
                    {
                        // If the index lookup or the RPC throws, the loop tries the next hit. The
                        // first hit that succeeds is picked up.
                        try
                        {
                            int itemIndex = PickupManager.instance.GetIndexOfPickupable(hit.collider.gameObject);
                            pv.RPC("RPC_PickUp", RpcTarget.AllBuffered, itemIndex);  //Pick up in the direction of where the player is facing.
                            break;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }

            }
        }
    }
        
    //Return a read position of the gamepad or key pad input
    private Vector3 ReadControls()
    {
        Vector2 inputVectorScreenCoord = controllerMapping.Farmer.Movement.ReadValue<Vector2>();
        // Maps stick or key input onto the ground plane: x stays x, and y becomes z.
        return new Vector3(inputVectorScreenCoord.x, 0, inputVectorScreenCoord.y);
    }


    private void UpdateAnimations(Vector3 moveDirection)
    {
        if (moveDirection.magnitude > 0)
        {
            anim.SetBool("Moving", true);
        }
        else
        {
            anim.SetBool("Moving", false);
        }
    }

    private void MoveCharacter(Vector3 moveDirection)
    {

        // The tractor drives like a vehicle. Forward input moves along the current facing, and
        // sideways input turns only while moving.
        if(carriedItem != null && carriedItem is Tractor)
        {
            if(moveDirection.z != 0)
            {
                // Reversing flips the steering, so x = 1 with z = -1 turns at -180 degrees per
                // second.
                float direction = moveDirection.z < 0 ? -1f : 1;
                transform.Rotate(Vector3.up, moveDirection.x * direction * Time.deltaTime * 180f);
            }
            moveDirection = transform.forward * moveDirection.z;
            characterController.Move(moveDirection * Time.deltaTime * moveSpeed);
        }
        else
        {
            //Rotate the body to face towards where the player is trying to steer
            if (moveDirection.magnitude > 0)
            {
                // Eases toward the input direction, with rotateSpeed scaling how quickly.
                characterController.transform.rotation = Quaternion.Slerp(characterController.transform.rotation, Quaternion.LookRotation(moveDirection), Time.deltaTime * rotateSpeed);
            }
            //translate the character control in the direction indicated
            characterController.Move(moveDirection * Time.deltaTime * moveSpeed);
        }
        // Grounded frames hold a small -2 downward speed to keep contact. Airborne frames add
        // -9.81 per second, so half a second in the air reaches about -6.9.
        if (isGrounded)
            //Reset gravity direction when grounded
            gravityDirection = new Vector3(0, -2f, 0);
        else
            //Gravity is applied per frame
            gravityDirection.y += -9.81f * Time.deltaTime;

        //Apply gravity and check whether the character is grounded.
        isGrounded = (characterController.Move(gravityDirection * Time.deltaTime) & CollisionFlags.Below) != 0;
    }

    public void TakeDamage()
    {
        // Sent unbuffered, so clients joining later don't replay the death.
        pv.RPC("RPC_TakeDamage", RpcTarget.All);
    }

    [PunRPC]
    void RPC_PickUp(int index)
    {
        // Every client resolves the same index to its own copy of the item.
        pickupItem = PickupManager.instance.GetPickupableWithIndex(index);
        carriedItem = pickupItem.GetComponent<IPickupable>();
        carriedItem.PickedUp();
        //Animator
        if (pickupItem != null)
        {
            // TorsoType picks the carry pose: 0 for foot items or none, 1 for back items, 2 for
            // hand items.
            int torsoType = 0;
            Pickupable p = pickupItem.GetComponent<Pickupable>();
            if (p != null)
            {
                if(p.type == Pickupable.PickupableType.foot)
                {
                    pickupItem.transform.parent = footSlot.transform;
                }
                else if(p.type == Pickupable.PickupableType.hand)
                {
                    pickupItem.transform.parent = handSlot.transform;
                    torsoType = 2;
                }
                else if(p.type == Pickupable.PickupableType.back)
                {
                    pickupItem.transform.parent = backSlot.transform;
                    torsoType = 1;
                }
            }
            // Only the owner sets the pose parameter.
            if (pv.IsMine)  
            {
                anim.SetInteger("TorsoType", torsoType); //0 = idle 1 = barrel 2 = basket ,                              *Unused 3 = shotgun 
            }
            // Snaps the item to the slot's origin and orientation.
            pickupItem.transform.localPosition = Vector3.zero;
            pickupItem.transform.localRotation = Quaternion.identity;
        }
    }

    [PunRPC]
    void RPC_Drop(Vector3 position)
    {
        if (pv.IsMine)
        {
            anim.SetInteger("TorsoType", 0);

        }
        if(pickupItem != null)
        {
            pickupItem.transform.parent = null;
            pickupItem.transform.position = position;
        }
        // The item's Dropped callback runs before both references are cleared.
        carriedItem.Dropped();
        carriedItem = null;
        pickupItem = null;

    }

    [PunRPC]
    void RPC_Interact(bool isMine)
    {
        if(carriedItem != null)
        {
            carriedItem.Interact(pv.IsMine);
        }
    }

    [PunRPC]
    void RPC_TakeDamage()
    {
        if (died)
            return;

        if(ragdollPrefab != null)
        {
            // Uses plain Instantiate, so each client makes its own ragdoll.
            Instantiate(ragdollPrefab, transform.position, Quaternion.LookRotation(transform.forward));
        }

        if (pv.IsMine)
        {
            if(controller != null)
            {
                // The respawn runs as a coroutine on the controller, so destroying this farmer
                // below doesn't stop it. The new farmer appears 3 seconds later.
                controller.SpawnPlayer(3);
            }

            if(pickupItem != null)
            {
                // The drop is sent to all clients before the networked destroy.
                pv.RPC("RPC_Drop", RpcTarget.AllBuffered, pickupItem.transform.position);
            }
            PhotonNetwork.Destroy(gameObject);
        }
        died = true;
    }
}
