/*
 * Follows the player's CameraAnchor child. Update keeps the camera between a minimum and a maximum
 * distance and faces the anchor. FixedUpdate raycasts from the anchor toward the camera and
 * shrinks both limits to the hit distance when a non-Player collider is in the way. On start the
 * camera is detached from its parent and moved to CameraStartPosition, and DelayCall repeats this
 * after a short delay.
 */
using UnityEngine;

public class FancyCamera : MonoBehaviour {

    float currentMinDist;
    float currentMaxDist;
    float MIN_DIST = 4;
    float MAX_DIST = 6;


    private Transform player;
    private Transform head; 

    void Start() {
        player = GameObject.FindWithTag("Player").transform;
        head = player.transform.Find("CameraAnchor");


        FixCameraPosAtStart();
        StartCoroutine(Actions.DelayCall(() => { FixCameraPosAtStart(); }, 0.01f));
    }

    void Update() {

        Vector3 targetPos = head.position;
        float dist = Vector3.Distance(transform.position, targetPos);

        if (dist > currentMaxDist) {
            // The camera faces the anchor, so forward points at it. For example, at distance 8
            // with a maximum of 6 the camera moves 2 units closer.
            transform.position += transform.forward * (dist - currentMaxDist);
        } else if (dist < currentMinDist) {
            transform.position -= transform.forward * (currentMinDist - dist);
        }
        transform.LookAt(head.position);
    }

    void FixedUpdate() {
        RaycastHit hit;
        //    (start)  (direction) (dist) (mask)
        Physics.Raycast(new Ray(head.position, transform.position - head.position), out hit, MAX_DIST, -1 - 2048);
        Debug.DrawRay(head.position, transform.position - head.position, Color.green, 0.5f);
        if (hit.collider != null && hit.collider.tag != "Player") {
            currentMinDist = currentMaxDist = Mathf.Clamp(hit.distance, 0, MAX_DIST);

        } else {
            currentMinDist = MIN_DIST;
            currentMaxDist = MAX_DIST;
        }
    }

    void FixCameraPosAtStart() {
        transform.parent = null;
        transform.position = player.transform.Find("CameraStartPosition").position;
    }

}
