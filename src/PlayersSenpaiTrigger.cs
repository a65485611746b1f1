/*
 * Tells the parent PlayerController when a collider tagged "Senpai" enters or leaves this trigger.
 */
using UnityEngine;

public class PlayersSenpaiTrigger : MonoBehaviour
{
    PlayerController player;

    void Start()
    {
        player = transform.parent.GetComponent<PlayerController>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Senpai")
        {
            player.SenpaiNear(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Senpai")
        {
            player.SenpaiNear(false);
        }
    }
}
