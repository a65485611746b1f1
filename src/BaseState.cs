/*
 * Shared base for NPC animator states. On entering a state it caches the NPC's components, which
 * subclasses such as CorpseState then use. It also provides two helpers: a navmesh path length
 * measure and a call that sends teachers to a corpse. The animator running the state sits on a
 * child object, so most lookups go through its parent.
 */
using UnityEngine;

public class BaseState : StateMachineBehaviour
{
    protected NavMeshAgent nav;
    protected Transform transform;
    protected AiEventsDetector aiEventsDetector;
    protected Animator anim;
    protected NpcController npcController;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The state's animator is on a child of the NPC root. The transform, agent, root Animator
        // and NpcController are read from the parent, while AiEventsDetector is read from the
        // animator's own object.
        transform = animator.transform.parent;
        nav = animator.transform.parent.gameObject.GetComponent<NavMeshAgent>();
        aiEventsDetector = animator.GetComponent<AiEventsDetector>();
        anim = animator.transform.parent.GetComponent<Animator>();
        npcController = animator.transform.parent.GetComponent<NpcController>();
    }

    /// <summary>
    /// Builds a polyline of current position, path corners and target, then sums its segment
    /// lengths. Example: position (0,0,0), one corner (3,0,0) and target (3,0,4) give 3 + 4 = 7.
    /// With the agent disabled no path is computed, so the result is the straight-line distance.
    /// </summary>
    protected float CalculatePathLength(Vector3 targetPosition)
    {
        NavMeshPath path = new NavMeshPath();
        if (nav.enabled)
            nav.CalculatePath(targetPosition, path);

        Vector3[] allWayPoints = new Vector3[path.corners.Length + 2];

        allWayPoints[0] = transform.position;
        allWayPoints[allWayPoints.Length - 1] = targetPosition;

        for (int i = 0; i < path.corners.Length; i++)
        {
            allWayPoints[i + 1] = path.corners[i];
        }

        float pathLength = 0;

        for (int i = 0; i < allWayPoints.Length - 1; i++)
        {
            pathLength += Vector3.Distance(allWayPoints[i], allWayPoints[i + 1]);
        }
        return pathLength;
    }

    protected void CallTeacherToSeeCorpse(NpcController teacher, Transform corpse, Vector3 lastSeenPosition, float sightRadius)
    {
        // The chosen teacher is called first. After that, every other object tagged Teacher within
        // sightRadius is called too, with distance measured from this NPC rather than from the
        // chosen teacher.
        teacher.CallToSeeCorpse(corpse, lastSeenPosition);

        GameObject[] teachers = GameObject.FindGameObjectsWithTag("Teacher");

        foreach (var otherTeacher in teachers)
        {
            if (otherTeacher != teacher.gameObject &&
                Vector3.Distance(transform.position, otherTeacher.transform.position) < sightRadius)
            {
                otherTeacher.GetComponent<NpcController>().CallToSeeCorpse(corpse, lastSeenPosition);
            }
        }

        // Plays the nervous look for about one second; the coroutine clearing it runs on a
        // MonoBehaviour found on the root Animator's object.
        anim.SetBool(HashIDs.Instance().NervousLook, true);
        anim.GetComponent<MonoBehaviour>().StartCoroutine(Actions.SetBool(anim, HashIDs.Instance().NervousLook, false, 1f));
    }
}
