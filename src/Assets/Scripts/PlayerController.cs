/*
 * Runs a first-person player for a Photon networked scene: each frame, and only on the client that
 * owns this player, it applies gravity, mouse look, a sprint-speed reset and walking through a
 * CharacterController, and ticks a seat timer that slowly restores stamina. Input actions bound in
 * Awake drive picking up, swapping and placing items in ItemHold holders, sitting on seats,
 * sprinting, cancelling and using a held tool. The held `item`, `moveLocked` and the seat-timer
 * fields are shared: PickupObject sets them, and Movement, Cancel, DropObject and ItemUse read or
 * clear them. `controls` is built in Awake, which Unity runs before OnEnable enables it.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviourPunCallbacks, IPunObservable
{
    PlayerControls controls;
    /// <summary>
    /// Current walking speed; sprint input sets it to twice baseSpeed, and the release handler or
    /// Sprint() puts it back to baseSpeed.
    /// </summary>
    public float speed = 2.0f;
    public float baseSpeed = 2.0f;
    public float mouseSensitivity = 100f;
    /// <summary>
    /// Accumulated camera pitch in degrees, kept between -90 and 90 by Look.
    /// </summary>
    public float xRotation = 0f;
    CharacterController controller;
    [SerializeField] private PhotonView view;
    [SerializeField] private Camera mainCamera;
    Vector2 direction;
    public bool moveLocked;
    public Camera cam;
    /// <summary>
    /// Downward acceleration added to velocity.y every frame in Gravity.
    /// </summary>
    private float gravity = -19.62f;
    private Vector3 velocity;
    public Transform groundCheck;
    private bool isGrounded;
    /// <summary>
    /// Radius of the sphere tested at groundCheck to decide whether the player is standing on the
    /// Ground layer.
    /// </summary>
    private float groundDistance = 0.4f;
    LayerMask groundMask;
    public float interactRange = 4f;
    /// <summary>
    /// The item currently held by this player, or null when the hands are empty.
    /// </summary>
    GameObject item;
    public Transform itemHolder;
    public LayerMask itemLayer;
    public LayerMask seatLayer;
    public float toolRange;
    public int stamina;
    public int maxStamina;
    public float seatRecoveryTime;
    /// <summary>
    /// Seconds left before the next stamina point while seated; reset to seatRecoveryTime whenever
    /// it runs out or the player stands.
    /// </summary>
    public float seatCountdown;
    public bool seatTimer;
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Both branches are empty, so nothing is written to or read from the stream.
        if (stream.IsWriting)
        {
        }
        else
        {
        }
    }

    void Awake()
    {
        controls = new PlayerControls();
        controller = gameObject.GetComponent<CharacterController>();
        groundMask = LayerMask.GetMask("Ground");
        itemLayer = LayerMask.GetMask("Item");
        seatLayer = LayerMask.GetMask("Seat");
        view = gameObject.GetComponent<PhotonView>();
        // Only the owning client keeps this player's camera and audio listener, so each client
        // sees and hears through its own player alone.
        if (!view.IsMine)
        {
            mainCamera.enabled = false;
            mainCamera.gameObject.GetComponent<AudioListener>().enabled = false;
        }   
        Cursor.lockState = CursorLockMode.Locked;
        // Handlers are bound only for the owned player, so remote copies never react to local
        // input.
        if (view.IsMine)
        {
            controls.Player.Interact.performed += ctx => PickupObject();
            // With baseSpeed 2, holding sprint gives speed 4 until release.
            controls.Player.Sprint.performed += ctx => speed = baseSpeed * 2;
            controls.Player.Sprint.canceled += ctx => speed = baseSpeed;
            controls.Player.Cancel.performed += ctx => Cancel();
            controls.Player.Use.performed += ctx => ItemUse();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (view.IsMine)
        {
            // Stamina is capped here once per frame, so values raised above maxStamina elsewhere
            // last at most until the next Update.
            if (stamina > maxStamina) { stamina = maxStamina; }
            Gravity();
            Look();
            Sprint();
            Movement();
            // While seated, the countdown falls by frame time; once it drops below zero it resets
            // and stamina rises by one, so with seatRecoveryTime 3 the player gains about one
            // point every 3 seconds.
            if (seatTimer)
            {
                if (seatCountdown >= 0)
                {
                    seatCountdown -= Time.deltaTime;
                }
                else
                {
                    seatCountdown = seatRecoveryTime;
                    stamina++;
                }
            }
        }
    }

    void Gravity()
    {
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);
        if (isGrounded && velocity.y < 0)
        {
            // A small negative value rather than zero keeps the controller pressed onto the ground
            // so the next ground check still hits.
            velocity.y = -2f;
        }
        // Velocity integrates gravity, and the move then uses velocity times frame time, giving
        // the usual falling curve.
        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);
    }
    void Movement()
    {
        // moveLocked means the player is seated, so walking input is ignored.
        if (moveLocked == false)
        {
            direction = controls.Player.Movement.ReadValue<Vector2>();
            Vector3 move = transform.right * direction.x + transform.forward * direction.y;
            controller.Move(move * Time.deltaTime * speed);
        }
        else if(moveLocked == true && controls.Player.Movement.ReadValue<Vector2>().magnitude > 0)
        {
            // Any movement input while seated stands the player up and stops the seat timer; that
            // frame's input is not applied as movement.
            moveLocked = false;
            seatTimer = false;
            seatCountdown = seatRecoveryTime;
        }
    }
    void Look()
    {
        // Raw look input is scaled by sensitivity and frame time, so turning rate does not depend
        // on frame rate.
        float mouseX = controls.Player.LookX.ReadValue<float>() * mouseSensitivity * Time.deltaTime;
        float mouseY = controls.Player.LookY.ReadValue<float>() * mouseSensitivity * Time.deltaTime;

        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        // Pitch goes only to the camera and yaw to the whole body, so the character never tilts.
        cam.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        gameObject.transform.Rotate(Vector3.up * mouseX);
    }
    void Sprint()
    {
        
        // direction comes from the previous frame's Movement call; moving backward or purely
        // sideways drops sprint speed, while moving forward keeps it.
        if (direction.y < 0)
        {
            speed = baseSpeed;
        }
        else if (direction.y == 0)
        {
            if (direction.x > 0 || direction.x < 0)
            {
                speed = baseSpeed;
            }
        }
    }
    void PickupObject()
    {
        RaycastHit hit;
        // Casts from the screen centre against the Item layer, up to interactRange.
        if (Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, interactRange, itemLayer))
        {
            if (hit.transform.gameObject.CompareTag("Item"))
            {
                //if item is different from held item
                if (item != hit.transform.gameObject)
                {
                    // A hit item with a parent may be sitting in a holder or held by another
                    // player.
                    if (hit.transform.parent != null)
                    {
                        if (hit.transform.parent.GetComponent<ItemHold>() != null)
                        {
                            if(item != null)
                            {
                                // When swapping into a holder, the held item's tool must be one
                                // the holder accepts, otherwise nothing happens.
                                if (!hit.transform.parent.GetComponent<ItemHold>().acceptableItems.Contains(item.GetComponent<Item>().tool))
                                {
                                    return;
                                }
                            }
                            
                            //clear parent of current item
                            hit.transform.parent.GetComponent<ItemHold>().itemHeld = null;
                            // MatchChild gets 0 when a holder is emptied and the new item's ViewID
                            // when it is filled.
                            hit.transform.parent.GetComponent<ItemHold>().MatchChild(0);
                            if (item != null)
                            {
                                //change parent to new item
                                //format is ITEM.PARENT.POSITION
                                item.GetComponent<Item>().MatchParent(hit.transform.parent, hit.transform.parent.GetComponent<ItemHold>().itemPosition);
                                //parent object inform parent it is holding new item
                                hit.transform.parent.GetComponent<ItemHold>().itemHeld = item;
                                hit.transform.parent.GetComponent<ItemHold>().MatchChild(item.GetComponent<PhotonView>().ViewID);
                                //since the old item is now a part of something else set the held item to null
                                item = null;
                            }   
                        }
                        //item is held by player
                        else if(hit.transform.parent.GetComponent<PlayerController>() != null)
                        {
                            // An item parented to another player cannot be taken.
                            return;
                        }
                    }
                    //remove old item then change parent to the player using item
                    if (item != null)
                    {
                        // The current item is dropped before the new one is taken.
                        DropObject();
                    }
                    item = hit.transform.gameObject;
                    // Ownership is requested so this client can move the item over the network.
                    item.GetComponent<PhotonView>().RequestOwnership();
                    item.GetComponent<Item>().MatchParent(transform, itemHolder); 
                }
            }
            else if (hit.transform.gameObject.CompareTag("ItemHold"))
            {
                // Aiming at a holder: with an item in hand it is placed or swapped, with empty
                // hands the holder's item is taken.
                if (item != null)
                {
                    if (hit.transform.GetComponent<ItemHold>().itemHeld != null)
                    {
                        if (!hit.transform.GetComponent<ItemHold>().acceptableItems.Contains(item.GetComponent<Item>().tool))
                        {
                            return;
                        }
                        //format is ITEM.PARENT.POSITION
                        item.GetComponent<Item>().MatchParent(hit.transform, hit.transform.GetComponent<ItemHold>().itemPosition);
                        //change current held item for new item
                        GameObject tempItem = hit.transform.gameObject.GetComponent<ItemHold>().itemHeld;
                        //parent object inform parent it is holding new item
                        hit.transform.GetComponent<ItemHold>().itemHeld = item;
                        hit.transform.GetComponent<ItemHold>().MatchChild(item.GetComponent<PhotonView>().ViewID);
                        // The holder's former item becomes the one in hand.
                        item = tempItem;
                        item.GetComponent<PhotonView>().RequestOwnership();
                        item.GetComponent<Item>().MatchParent(transform, itemHolder);
                    }
                    else
                    {
                        if (!hit.transform.GetComponent<ItemHold>().acceptableItems.Contains(item.GetComponent<Item>().tool))
                        {
                            return;
                        }
                        //format is ITEM. PARENT. POSITION
                        item.GetComponent<Item>().MatchParent(hit.transform, hit.transform.GetComponent<ItemHold>().itemPosition);
                        hit.transform.GetComponent<ItemHold>().itemHeld = item;
                        hit.transform.GetComponent<ItemHold>().MatchChild(item.GetComponent<PhotonView>().ViewID);
                        item = null;
                    }
                }
                else if (item == null)
                {
                    // Nothing happens if both the hands and the holder are empty.
                    if(hit.transform.gameObject.GetComponent<ItemHold>().itemHeld != null)
                    {
                        item = hit.transform.GetComponent<ItemHold>().itemHeld;
                        item.GetComponent<PhotonView>().RequestOwnership();
                        item.GetComponent<Item>().MatchParent(transform, itemHolder);
                        hit.transform.GetComponent<ItemHold>().itemHeld = null;
                        hit.transform.GetComponent<ItemHold>().MatchChild(0);
                    }
                }
            }
        }
        else
        {
            RaycastHit hit2;
            // When no item or holder is hit, a seat within range seats the player.
            if (Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit2, interactRange, seatLayer))
            {
                // The controller is disabled while teleporting, because an enabled
                // CharacterController can override direct transform changes.
                controller.enabled = false;
                // The player is placed one unit above the seat's position and faces the seat's
                // direction.
                gameObject.transform.position = hit2.transform.position + Vector3.up;
                gameObject.transform.rotation = hit2.transform.rotation;
                controller.enabled = true;
                moveLocked = true;
                seatTimer = true;
            }
        }
    }
    void Cancel()
    {
        // Cancel stands the player up first; only when not seated does it drop the held item.
        if (moveLocked)
        {
            moveLocked = false;
            seatTimer = false;
            seatCountdown = seatRecoveryTime;
        }
        else if (item != null)
        {
            DropObject();
        }
    }
    void DropObject()
    {
        if (item != null)
        {
            RaycastHit hit;
            // First choice is the aimed ground point within interactRange, accepted only if the
            // surface slope is under 50 degrees.
            if (Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, interactRange, groundMask) && Vector3.Angle(Vector3.up, hit.normal) < 50f)
            {
                item.transform.GetComponent<Item>().GroundPosition(hit.point, this.gameObject);
                item = null;
            }
            else if (Physics.Raycast(transform.position + transform.forward / 2, Vector3.down + (transform.forward / 2), out hit, 10f, groundMask) && Vector3.Angle(Vector3.up, hit.normal) < 50f)
            {
                // Second choice is cast from half a unit ahead, down and forward, up to 10 units,
                // with the same slope limit.
                item.transform.GetComponent<Item>().GroundPosition(hit.point, this.gameObject);
                item = null;
            }
            else if (Physics.Raycast(transform.position, Vector3.down, out hit, 10f, groundMask))
            {
                // Last choice is straight down with no slope limit; if this misses too, the item
                // stays in hand.
                item.transform.GetComponent<Item>().GroundPosition(hit.point, this.gameObject);
                item = null;
            }
        }
    }

    void ItemUse()
    {
        if (item != null)
        {
            // Stamina is spent before the raycast, so a use that hits nothing still costs
            // staminaLoss.
            stamina -= item.GetComponent<Item>().staminaLoss;
            RaycastHit hit;
            // This ray has no layer mask, so the first collider within toolRange decides the
            // outcome.
            if (Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, toolRange))
            {
                if (hit.transform.gameObject.CompareTag("RailRoad"))
                {
                    RailRoadPart point = hit.transform.gameObject.GetComponent<RailRoadPart>();
                    // The rail part reacts only when the held tool matches its neededItem.
                    if (item.GetComponent<Item>().tool == point.neededItem)
                    {
                        point.CallParent();
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        controls.Enable();
    }

    private void OnDisable()
    {
        controls.Disable();
    }
}
