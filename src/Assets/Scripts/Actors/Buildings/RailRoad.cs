/*
 * Drives a multiplayer railroad build. Each component's RailRoadPart sends its part number and
 * counter here, and a buffered Photon RPC replays the step on every client. BuildPart advances
 * that component's counter, plays an animation and toggles box colliders so only the next layer
 * can be built: dirt, gravel, both woods, both metals, then the spikes. The two wood flags gate
 * the metal step.
 */
using UnityEngine;
using Photon.Pun;

public class RailRoad : MonoBehaviour
{
    public PhotonView view;
    public GameObject dirt;
    public GameObject gravel;
    public GameObject wood1;
    public GameObject wood2;
    public GameObject metal1;
    public GameObject metal2;
    public GameObject spike1;
    public GameObject spike2;
    public GameObject spike3;
    public GameObject spike4;

    /// <summary>
    /// Each is set when its wood piece is placed; both are cleared together by the check at the end
    /// of BuildPart.
    /// </summary>
    public bool wood1State;
    public bool wood2State;

    private void Awake()
    {
        view = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Buffered to all, this client included, so players who join later replay every step already
    /// taken.
    /// </summary>
    public void BuildCall(int part, int buildState)
    {
        view.RPC("BuildPart", RpcTarget.AllBuffered, part, buildState);
    }

    /// <summary>
    /// buildState is the sender's counter at send time, while each client increments its own copy;
    /// for parts 1, 2 and 5 to 8 the increment happens even when no branch matches, e.g. a spike
    /// sent 3 counts up but plays nothing.
    /// </summary>
    [PunRPC]
    public void BuildPart(int part, int buildState)
    {
        // Dirt takes two calls: counter 0 plays Dirt1 and becomes 1; the next call sends 1, plays
        // Dirt2 and hands the collider over to gravel.
        if(part == 1)
        {
            dirt.GetComponent<RailRoadPart>().buildState++;

            if(buildState == 0)
            {
                dirt.GetComponent<Animator>().Play("Dirt1");
            }
            else if(buildState == 1)
            {
                dirt.GetComponent<Animator>().Play("Dirt2");
                dirt.GetComponent<BoxCollider>().enabled = false;
                gravel.GetComponent<BoxCollider>().enabled = true;
            }
        }
        else if(part == 2)
        {
            gravel.GetComponent<RailRoadPart>().buildState++;

            if(buildState == 0)
            {
                gravel.GetComponent<Animator>().Play("Gravel");
                gravel.GetComponent<BoxCollider>().enabled = false;
                wood1.GetComponent<BoxCollider>().enabled = true;
                wood2.GetComponent<BoxCollider>().enabled = true;
            }
        }
        else if(part == 3)
        {
            // Both woods use part 3 and are told apart by the value sent: 0 selects wood1, 10
            // selects wood2, so wood2's counter must already be 10; other values change nothing.
            if(buildState == 0)
            {
                wood1.GetComponent<RailRoadPart>().buildState++;

                wood1.GetComponent<Animator>().Play("Wood1");
                wood1State = true;
                wood1.GetComponent<BoxCollider>().enabled = false;
            }
            else if(buildState == 10)
            {
                wood2.GetComponent<RailRoadPart>().buildState++;

                wood2.GetComponent<Animator>().Play("Wood2");
                wood2State = true;
                wood2.GetComponent<BoxCollider>().enabled = false;

            }
        }
        else if(part == 4)
        {
            // Same scheme: 0 places metal1 and opens spike1 and spike2; 10 places metal2 and opens
            // spike3 and spike4.
            if(buildState == 0)
            {
                metal1.GetComponent<RailRoadPart>().buildState++;

                metal1.GetComponent<Animator>().Play("Metal1");
                metal1.GetComponent<BoxCollider>().enabled = false;
                spike1.GetComponent<BoxCollider>().enabled = true;
                spike2.GetComponent<BoxCollider>().enabled = true;
            }
            else if(buildState == 10)
            {
                metal2.GetComponent<RailRoadPart>().buildState++;

                metal2.GetComponent<Animator>().Play("Metal2");
                metal2.GetComponent<BoxCollider>().enabled = false;
                spike3.GetComponent<BoxCollider>().enabled = true;
                spike4.GetComponent<BoxCollider>().enabled = true;

            }
        }
        else if(part == 5)
        {
            // Each spike takes three calls, Spike, Hammer1, Hammer2; this script never disables
            // its collider.
            spike1.GetComponent<RailRoadPart>().buildState++;
            
            if(buildState == 0)
            {
                spike1.GetComponent<Animator>().Play("Spike");
            }
            else if(buildState == 1)
            {
                spike1.GetComponent<Animator>().Play("Hammer1");
            }
            else if(buildState == 2)
            {
                spike1.GetComponent<Animator>().Play("Hammer2");
            }
        }
        else if(part == 6)
        {
            spike2.GetComponent<RailRoadPart>().buildState++;

            if(buildState == 0)
            {
                spike2.GetComponent<Animator>().Play("Spike");
            }
            else if(buildState == 1)
            {
                spike2.GetComponent<Animator>().Play("Hammer1");
            }
            else if(buildState == 2)
            {
                spike2.GetComponent<Animator>().Play("Hammer2");
            }
        }
        else if(part == 7)
        {
            spike3.GetComponent<RailRoadPart>().buildState++;

            if(buildState == 0)
            {
                spike3.GetComponent<Animator>().Play("Spike");
            }
            else if(buildState == 1)
            {
                spike3.GetComponent<Animator>().Play("Hammer1");
            }
            else if(buildState == 2)
            {
                spike3.GetComponent<Animator>().Play("Hammer2");
            }
        }
        else if(part == 8)
        {
            spike4.GetComponent<RailRoadPart>().buildState++;

            if(buildState == 0)
            {
                spike4.GetComponent<Animator>().Play("Spike");
            }
            else if(buildState == 1)
            {
                spike4.GetComponent<Animator>().Play("Hammer1");
            }
            else if(buildState == 2)
            {
                spike4.GetComponent<Animator>().Play("Hammer2");
            }
        }

        // Clearing the flags makes this run once; otherwise later calls would re-enable metal
        // colliders after the metal branches turned them off.
        if(wood1State && wood2State)
        {
            metal1.GetComponent<BoxCollider>().enabled = true;
            metal2.GetComponent<BoxCollider>().enabled = true;
            wood1State = false;
            wood2State = false;
        }
    }
}
