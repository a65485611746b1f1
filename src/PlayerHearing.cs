/*
 * Lets the parent player receive talk events only from speaking characters inside this trigger.
 */
using UnityEngine;

public class PlayerHearing : MonoBehaviour
{
    PlayerController player;

    void Start()
    {
        player = transform.parent.GetComponent<PlayerController>();
    }

    void OnTriggerEnter(Collider other)
    {
        // The parent must have a PlayerController, and every collider with these tags needs an
        // NpcController.
        if (other.tag == "NPC" || other.tag == "Teacher" || other.tag == "Senpai" || other.tag == "Target")
            other.GetComponent<NpcController>().OnNpcTalk += player.HearedTalk;
    }

    void OnTriggerExit(Collider other)
    {
        // Unsubscribes on exit, so characters that walk away are no longer heard.
        if (other.tag == "NPC" || other.tag == "Teacher" || other.tag == "Senpai" || other.tag == "Target")
            other.GetComponent<NpcController>().OnNpcTalk -= player.HearedTalk;
    }
}
