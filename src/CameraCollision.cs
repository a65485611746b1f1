/*
 * Each physics step puts this object behind lookAtPoint along its backward axis, at the configured
 * distance, or closer when a non-Player collider lies in between.
 */
using UnityEngine;

public class CameraCollision : MonoBehaviour {

    public GameObject lookAtPoint;
    public float distance;

    void FixedUpdate () {
        RaycastHit hit;
        Physics.Raycast(new Ray(lookAtPoint.transform.position, -lookAtPoint.transform.forward), out hit, distance);
        Debug.DrawRay(lookAtPoint.transform.position, transform.position - lookAtPoint.transform.position, Color.green, 0.5f);
        // A missed raycast leaves hit.collider null, so the object goes back to the full distance.
        if (hit.collider != null && hit.collider.tag != "Player") {
            transform.position = lookAtPoint.transform.position - lookAtPoint.transform.forward * hit.distance;    
        }else{
            transform.position = lookAtPoint.transform.position - lookAtPoint.transform.forward * distance;
        }
	}
}
