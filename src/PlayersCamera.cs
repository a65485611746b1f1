/*
 * Keeps this camera turned toward the object named "Player", found once at Start.
 */
using UnityEngine;

public class PlayersCamera : MonoBehaviour
{
    private Transform player;
    private Transform cachedTransform;

    private Vector3 offset = new Vector3(0, 1.7f, -1.48f);

    private void Start()
    {
        cachedTransform = transform;
        player = GameObject.Find("Player").transform;
    }

    private void LateUpdate()
    {
        // Aims 1.6 units above the player's origin. LateUpdate runs after that frame's movement.
        cachedTransform.LookAt(player.position + Vector3.up * 1.6f);
    }
}
