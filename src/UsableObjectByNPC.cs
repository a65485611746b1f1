/*
 * Records users in npcControllers, keyed by NpcController with the paused flag as value:
 * StartUsing adds an entry, or resets one, as not paused; StopUsing removes it; the checks only
 * read it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A scene object NPCs use by their schedule. Keeps its users, each with whether its use is paused.
/// </summary>
public class UsableObjectByNPC : MonoBehaviour {

    protected Dictionary<NpcController, bool> npcControllers = new Dictionary<NpcController, bool>();

    public virtual void StartUsing(NpcController npc) {
        npcControllers[npc] = false;
    }

    public virtual void StopUsing(NpcController npc) {
        npcControllers.Remove(npc);
    }

    /// <summary>
    /// An NPC that has not started is ignored, so pausing never adds a user, and IsPausedForNPC
    /// gives false for it.
    /// </summary>
    public void PauseUsing(NpcController npc, bool value) {
        if (npcControllers.ContainsKey(npc)) {
            npcControllers[npc] = value;
        }
    }

    public bool IsStartedForNPC(NpcController npc) {
        return npcControllers.ContainsKey(npc);
    }

    public bool IsPausedForNPC(NpcController npc) {
        bool isPaused;
        return npcControllers.TryGetValue(npc, out isPaused) && isPaused;
    }

    protected void SetDestination(NavMeshAgent agent, Vector3 position, float speed) {
        agent.speed = speed;
        agent.destination = position;
    }
}
