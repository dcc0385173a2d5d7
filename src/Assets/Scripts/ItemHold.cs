/*
 * Records which networked object a holder slot contains. MatchChild sends the item's ViewID
 * through the buffered MatchHeld RPC, so every client, including later joiners, sets itemHeld to
 * the same object, and 0 clears it.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class ItemHold : MonoBehaviourPunCallbacks, IPunObservable
{
    public List<int> acceptableItems;
    public GameObject itemHeld;
    public Transform itemPosition;
    public PhotonView view;
    void Awake()
    {
        view = gameObject.GetComponent<PhotonView>();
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
    public void MatchChild(int refer)
    {
        view.RPC("MatchHeld", RpcTarget.AllBuffered, refer);
    }

    [PunRPC]
    public void MatchHeld(int refer)
    {
        if (refer == 0)
        {
            itemHeld = null;
        }
        else
        {
            // The ID is resolved to the local copy of that networked object on this client.
            itemHeld = PhotonView.Find(refer).gameObject;
        }
    }
}
