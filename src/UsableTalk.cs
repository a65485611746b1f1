/*
 * Lets NPCs using this object take turns talking. One standing NPC at a time is picked at random,
 * and each talk blocks the next one until its duration has passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UsableTalk : UsableObjectByNPC
{
    protected const int NO_INDEX = -1;

    protected Dictionary<NpcController, bool> tmpNpcControllers = new Dictionary<NpcController, bool>();
    protected int currentTalkingNpc = NO_INDEX;
    protected bool canTalkDelay = true;

    protected void RandomizeTalkNpc()
    {
        tmpNpcControllers.Clear();
        // Only NPCs whose agent is off, or within stopping distance, count as standing and can be
        // picked.
        foreach (NpcController npc in npcControllers.Keys)
        if (!npc.navMeshAgent.enabled || npc.navMeshAgent.remainingDistance < npc.navMeshAgent.stoppingDistance)
            tmpNpcControllers.Add(npc, npcControllers[npc]);

        // Range with ints excludes the upper bound, so three standing NPCs give an index of 0, 1
        // or 2. Fewer than two leaves no talker.
        currentTalkingNpc = tmpNpcControllers.Count > 1 ? UnityEngine.Random.Range(0, tmpNpcControllers.Count) : NO_INDEX;
    }

    protected virtual void Talk(NpcController npc, int indexOfNpc)
    {
        // Needs at least two NPCs on the object and no talk still in progress.
        if (npcControllers.Count < 2 || !canTalkDelay) return;

        if (currentTalkingNpc == indexOfNpc)
        {
            float time = npc.Talk();
            canTalkDelay = false;
            // Talk returns its length; canTalkDelay is set again only after that many seconds.
            StartCoroutine(Actions.DelayCall(() => { canTalkDelay = true; }, time));
        }
    }
}
