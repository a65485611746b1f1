/*
 * Holds waypoint transforms assigned in the Inspector, and GetWaypoints returns that same array.
 */
using UnityEngine;

public class Waypoints : MonoBehaviour {

    public Transform[] waypoints;

    public Transform[] GetWaypoints(){
        return (waypoints);
    }
}
