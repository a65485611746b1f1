/*
 * Drives an NPC that has just seen a corpse. On entry it shows terror, faces the corpse, picks the
 * teacher with the shortest navmesh path and walks there. About every 0.33 seconds it checks for
 * arrival and alerts visible NPCs that are still in their normal state. Once the teacher has been
 * called, the destination switches to where the corpse was first seen. hasNotifiedTeacher is the
 * flag that Patrolling and SetDestination both branch on.
 */
using UnityEngine;

public class CorpseState : BaseState
{
    const float DELAY = 0.33f;
    /// <summary>
    /// Countdown to the next update. OnStateEnter does not reset it, so it carries over between
    /// entries of the same behaviour.
    /// </summary>
    float delay;
    private Transform teacher;
    Transform corpse;
    Vector3 lastCorpsePosition;
    bool hasNotifiedTeacher;
    private float patrolSpeed = 0.9f;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        transform = animator.transform.parent;
        hasNotifiedTeacher = false;
        anim.SetBool(HashIDs.Instance().Terrified, true);
        anim.GetComponent<MonoBehaviour>().StartCoroutine(Actions.SetBool(anim, HashIDs.Instance().Terrified, false, 2f));

        npcController.TalkTerrified();

        // The corpse is the detector's lastNotifier. Its position is saved once, so later movement
        // of the body does not change where the NPC returns to.
        corpse = animator.transform.GetComponent<AiEventsDetector>().lastNotifier;
        
        lastCorpsePosition = corpse.transform.position;
        
        // Uses the NPC's own height, so LookAt only turns it about the vertical axis and never
        // tilts it.
        Vector3 looktAt = new Vector3(corpse.position.x, transform.position.y, corpse.position.z);
        transform.LookAt(looktAt);
        SetTeacher();
        SetDestination();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        // Clears the nervous look that Patrolling sets on each arrival after the call.
        anim.SetBool(HashIDs.Instance().NervousLook, false);
    }

    /// <summary>
    /// Linear scan for the shortest navmesh path; ties keep the earlier index. Example: lengths 12,
    /// 8, 8 select index 1.
    /// </summary>
    private void SetTeacher()
    {
        float shortestPath = float.MaxValue;
        int nearestTeacherIndex = 0;

        GameObject[] teachers = GameObject.FindGameObjectsWithTag("Teacher");

        if (teachers.Length > 0)
        {
            for (int i = 0; i < teachers.Length; i++)
            {
                float pathLength = CalculatePathLength(teachers[i].transform.position);
                if (pathLength < shortestPath)
                {
                    shortestPath = pathLength;
                    nearestTeacherIndex = i;
                }
            }

            teacher = teachers[nearestTeacherIndex].transform;
        }
    }


    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Throttles the work so Patrolling and TellEveryoneToRun run about three times a second
        // rather than every frame.
        if(delay > 0)
        {
            delay -= Time.deltaTime;
            return;;
        }
        delay = DELAY;
        Patrolling();
        TellEveryoneToRun();
    }

    private void Patrolling()
    {
        nav.speed = patrolSpeed;

        // Reaching the teacher triggers the call once; afterwards arrival only plays the nervous
        // look. A path still being planned has not arrived.
        if (!nav.pathPending && nav.remainingDistance < nav.stoppingDistance)
        {
            if (!hasNotifiedTeacher)
            {
                hasNotifiedTeacher = true;
                CallTeacherToSeeCorpse(teacher.GetComponent<NpcController>(), corpse, lastCorpsePosition, aiEventsDetector.sightRadius);
            }
            else
            {
                anim.SetBool(HashIDs.Instance().NervousLook, true);
            }
        }
        SetDestination();
    }

    private void TellEveryoneToRun()
    {
        // Only living NPCs tagged NPC and still in their normal AI state get OnMurder, so NPCs
        // already alerted are not triggered again on every tick.
        foreach (var collider in aiEventsDetector.collidersInFieldOfView)
        {
            NpcController otherNpcController = collider.GetComponent<NpcController>();
            if (otherNpcController != null &&
                otherNpcController.IsAlive && 
                otherNpcController.GetAiEventsDetector().IsInNormaAiState() &&
                otherNpcController.tag == "NPC")
            {
                otherNpcController.GetAiEventsDetector().OnMurder(corpse);
            }
        }
    }

    void SetDestination()
    {
        // The destination is assigned only when it differs, so an unchanged target is not sent to
        // the agent again on each tick.
        if (!hasNotifiedTeacher)
        {
            if (nav.destination != teacher.position)
                nav.destination = teacher.position;
        }
        else
        {
            if (nav.destination != lastCorpsePosition)
                nav.destination = lastCorpsePosition;
        }
    }
}
