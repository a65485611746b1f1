using UnityEngine;
using System.Collections.Generic;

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

    private List<Collider> countedBodies = new List<Collider>();

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Target")
        {
            if (!other.GetComponent<NpcController>().IsAlive)
            {
                // Counts only bodies already dead on entry; a character dying inside the trigger
                // is not counted, so it is not taken off when it leaves.
                countedBodies.Add(other);
                BodyCount++;
                GameController.Instance().UpdateNotHiddenBodyCount();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" || other.tag == "Target")
        {
            if (countedBodies.Remove(other))
            {
                BodyCount--;
                GameController.Instance().UpdateNotHiddenBodyCount();
            }
        }
    }
}
