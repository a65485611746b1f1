/*
 * Seats NPCs at a bench-like object and has them talk. StartUsing walks a new user to the first
 * waypoint. A coroutine then runs once a second over every user: those not yet at their waypoint
 * are sent there, and those that have arrived are seated. Seating turns the navmesh agent off,
 * runs a short pose tween, sets the sit animation, shows a hand item for reading or drinking, and
 * then calls Talk. StopUsing undoes the seated state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UsableTalkBench : UsableTalk
{
    public enum SitAnimationType
    {
        sitBench,
        sitDesk,
        sitDrink,
        sitComputer,
        sitRead
    }
    const int DELAY = 1;
    public SitAnimationType sitAnimationType;
    public GameObject[] patrolWayPoints;
    public float patrolSpeed = 2f;

    void Start ()
	{
        StartCoroutine(UpdateUsers());
	}

    public override void StartUsing(NpcController npc)
    {
        base.StartUsing(npc);
        // Every new user starts toward the first waypoint. UpdateUsers later sends it to the
        // waypoint that matches its place in npcControllers.
        int index = 0;
        SetDestination(npc.navMeshAgent, patrolWayPoints[index].transform.position, patrolSpeed);
    }

    public override void StopUsing(NpcController npc)
    {
        base.StopUsing(npc);
        // Re-enables the agent, clears the sit flag and hides both hand items: item 0 is shown for
        // drinking, item 2 for reading.
        npc.navMeshAgent.enabled = true;
        npc.anim.SetBool(GetAnimationType(), false);
        npc.npcPrefabReferences.handItems[0].SetActive(false);
        npc.npcPrefabReferences.handItems[2].SetActive(false);
        RandomizeTalkNpc();
    }

    /// <summary>
    /// Maps the enum to a HashIDs animator parameter; returns 0 if no case matches.
    /// </summary>
    private int GetAnimationType()
    {
        int animType = 0;

        switch (sitAnimationType)
        {
            case SitAnimationType.sitBench:
                animType = HashIDs.Instance().Sit;
                break;
            case SitAnimationType.sitDesk:
                animType = HashIDs.Instance().SitDesk;
                break;
            case SitAnimationType.sitDrink:
                animType = HashIDs.Instance().SitDrink;
                break;
            case SitAnimationType.sitComputer:
                animType = HashIDs.Instance().SitComputer;
                break;
            case SitAnimationType.sitRead:
                animType = HashIDs.Instance().SitRead;
                break;
            default:
                break;
        }

        return animType;
    }

    IEnumerator UpdateUsers()
    {
        while (true)
        {
            yield return new WaitForSeconds(DELAY);
            int index = -1;
            // The talker was drawn by its place among the NPCs that could talk.
            List<NpcController> couldTalk = new List<NpcController>(tmpNpcControllers.Keys);
            foreach (var agent in npcControllers.Keys)
            {
                // The index advances once per user, skipped ones included, and stops at the last
                // waypoint. With 3 waypoints, the 4th and 5th users share waypoint 2.
                index = Mathf.Clamp(index + 1,0, patrolWayPoints.Length - 1);

                // Users whose dictionary value is true are left alone on this tick.
                if (npcControllers[agent])
                {
                    continue;
                }
                else if (agent.navMeshAgent.enabled && agent.navMeshAgent.remainingDistance > agent.navMeshAgent.stoppingDistance
                    ||Vector3.Distance(agent.transform.position, patrolWayPoints[index].transform.position) > 4f)
                {
                    SetDestination(agent.navMeshAgent, patrolWayPoints[index].transform.position, patrolSpeed);
                }
                else
                {
                    // Counts seated ticks, one per second.
                    agent.ElapsedUsingObjTime++;
                    if (!agent.anim.GetBool(GetAnimationType()))
                    {
                        // The agent is switched off first, so only the tween moves the transform
                        // into the seat pose.
                        agent.navMeshAgent.enabled = false;
                        agent.StartCoroutine(TweenPositionAndRotation(agent.transform, patrolWayPoints[index].transform));
                        agent.anim.SetBool(GetAnimationType(), true);

                        if (sitAnimationType == SitAnimationType.sitRead)
                        {
                            agent.npcPrefabReferences.handItems[2].SetActive(true);
                        }
                        else if (sitAnimationType == SitAnimationType.sitDrink)
                        {
                            agent.npcPrefabReferences.handItems[0].SetActive(true);
                        }
                    }

                    // IndexOf gives -1 for a user that is not in couldTalk.
                    Talk(agent, couldTalk.IndexOf(agent));
                }
            }

            RandomizeTalkNpc();
        }
    }

    public static IEnumerator TweenPositionAndRotation(Transform who, Transform where)
    {
        // Lerps over 0.3 seconds. The last step's fraction can exceed 1, which Lerp clamps, so the
        // transform ends exactly on the target.
        float DURATION = 0.3f;
        float time = 0;
        Vector3 fromPos = who.position;
        Quaternion fromRot = who.rotation;
        while (time < DURATION)
        {
            time += Time.deltaTime;

            who.position = Vector3.Lerp(fromPos, where.position, time / DURATION);
            who.rotation = Quaternion.Lerp(fromRot, where.rotation, time / DURATION);

            yield return new WaitForEndOfFrame();
        }
    }

    public static IEnumerator TweenLookAt(Transform who, Transform where)
    {
        float DURATION = 0.3f;
        float time = 0;
        Vector3 fromPos = who.position;
        Quaternion fromRot = who.rotation;
        while (time < DURATION)
        {
            time += Time.deltaTime;

            // The look direction has no vertical component, so the transform only turns about the
            // y axis.
            who.rotation = Quaternion.Lerp(
                fromRot,
                Quaternion.LookRotation(where.position - new Vector3(who.position.x, where.position.y, who.position.z)),
                time / DURATION);

            yield return new WaitForEndOfFrame();
        }
    }

}
