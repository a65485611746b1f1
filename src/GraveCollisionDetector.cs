using UnityEngine;

/// <summary>
/// Needs a trigger collider; OnTriggerEnter/Exit fire only for trigger volumes.
/// </summary>
public class GraveCollisionDetector : MonoBehaviour
{

    public int BodyCount
    {
        get;
        set;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Target")
        {
            if (!other.GetComponent<NpcController>().IsAlive)
            {
                // Counts only bodies already dead on entry; a character dying inside the trigger
                // is not counted, and one leaving dead may drive BodyCount below zero.
                BodyCount++;
                GameController.Instance().UpdateNotHiddenBodyCount();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Target")
        {
            if (!other.GetComponent<NpcController>().IsAlive)
            {
                BodyCount--;
                GameController.Instance().UpdateNotHiddenBodyCount();
            }
        }
    }
}
