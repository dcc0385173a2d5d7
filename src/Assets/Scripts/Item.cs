/*
 * Keeps a networked item attached to whatever holds it, either a player or an ItemHold slot, and
 * keeps every client agreeing on that holder. Parent changes are made locally in MatchParent or
 * GroundPosition. The parent's PhotonView ID, or 0 for none, then goes out through the buffered
 * ParentMatch RPC, which re-parents and places the item on each client. While a player holds the
 * item, the owning client's Update pulls it back to the player's itemHolder if it drifts.
 */
using Photon.Pun;
using UnityEngine;

public class Item : MonoBehaviourPunCallbacks, IPunObservable
{
    public int tool;
    public int durability;
    public Vector3 groundRotation;
    public float groundY;
    public int parentRef;
    public int staminaLoss;
    public LayerMask groundMask;
    PhotonView view;
    void Awake()
    {
        view = gameObject.GetComponent<PhotonView>();
        groundMask = LayerMask.GetMask("Ground");
    }
    // Update is called once per frame
    void Update()
    {
        if (view.IsMine)
        {
            if (transform.parent != null)
            {
                if (transform.parent.GetComponent<PlayerController>() != null)
                {
                    // This only corrects drift of more than 1 unit, so small offsets are left
                    // alone. The 90-degree yaw offset matches the pose that MatchParent and
                    // ParentMatch set.
                    if (Vector3.Distance(transform.position, transform.parent.GetComponent<PlayerController>().itemHolder.position) > 1)
                    {
                        transform.position = transform.parent.GetComponent<PlayerController>().itemHolder.position;
                        transform.eulerAngles = transform.parent.GetComponent<PlayerController>().itemHolder.eulerAngles + new Vector3(0, 90, 0);
                    }
                    if (tool == 11) { 
                        RaycastHit hit;
                        if (Physics.Raycast(transform.parent.GetComponent<PlayerController>().cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out hit, 3f, groundMask))
                        {
                            if (Vector3.Angle(Vector3.up, hit.normal) < 40f)
                            {
                                
                            }
                          
                        }
                    }
                }
            }
        } 
    }
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
        }
        else
        {
        }
    }
    public void MatchParent(Transform newParent, Transform position)
    {
        transform.SetParent(newParent);
        transform.position = position.position;
        transform.eulerAngles = position.eulerAngles + new Vector3(0, 90, 0);
        // The parent travels as a ViewID because an RPC cannot carry a Transform, so newParent
        // must have a PhotonView.
        parentRef = newParent.GetComponent<PhotonView>().ViewID;
        // AllBuffered runs ParentMatch on every client, including this one, and replays it for
        // players who join later, so all copies share the same parent.
        view.RPC("ParentMatch", RpcTarget.AllBuffered, parentRef);
    }
    public void GroundPosition(Vector3 groundPoint, GameObject prevParent)
    {
        transform.SetParent(null);
        // groundY lifts the item above the hit point. For example, a point at y=2 with groundY=0.5
        // places the item at y=2.5.
        transform.position = groundPoint + new Vector3(0, groundY, 0);
        // The item takes the dropping holder's heading plus 90 degrees, on top of its own resting
        // tilt.
        transform.eulerAngles = groundRotation + new Vector3(0, prevParent.transform.eulerAngles.y + 90, 0);
        // The value 0 means no parent, and ParentMatch treats it as a detach on every client.
        parentRef = 0;
        view.RPC("ParentMatch", RpcTarget.AllBuffered, parentRef);
    }
    /// <summary>
    /// Each client finds the parent from its ViewID and snaps the item into place according to what
    /// kind of holder that is.
    /// </summary>
    [PunRPC]
    public void ParentMatch(int refer)
    {
        if (refer == 0)
        {
            transform.SetParent(null);
            
        }
        else
        {
            transform.SetParent(PhotonView.Find(refer).transform);
            


            // Players hold the item at itemHolder with a 90-degree yaw. ItemHold slots copy
            // itemPosition's rotation exactly. Any other parent keeps the item's current position.
            if (PhotonView.Find(refer).transform.GetComponent<PlayerController>() != null)
            {
                transform.position = PhotonView.Find(refer).transform.GetComponent<PlayerController>().itemHolder.position;
                transform.eulerAngles = PhotonView.Find(refer).transform.GetComponent<PlayerController>().itemHolder.eulerAngles + new Vector3(0, 90, 0);
            }
            else if (PhotonView.Find(refer).transform.GetComponent<ItemHold>() != null)
            {
                transform.position = transform.parent.GetComponent<ItemHold>().itemPosition.position;
                transform.rotation = transform.parent.GetComponent<ItemHold>().itemPosition.rotation;
            }
        }
    }
   
}
