/*
 * Component-side trigger that forwards its part and counter to the parent railroad.
 */
using UnityEngine;

public class RailRoadPart : MonoBehaviour
{
    public int part;
    public int neededItem;
    public RailRoad parentRailRoad;
    public int buildState = 0;

    public void CallParent()
    {
        parentRailRoad.BuildCall(part, buildState);
    }
}
