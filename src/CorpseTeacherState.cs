/*
 * Animator state for a teacher reacting to a corpse. On entry it marks the NPC terrified and turns
 * it toward the corpse. It then sends its agent to where the corpse was last seen. Updates are
 * throttled to about every 0.33 seconds, and NervousLook is raised once the agent arrives. Leaving
 * the state lowers NervousLook.
 */
using UnityEngine;

public class CorpseTeacherState : BaseState {

    private const float DELAY = 0.33f;
    private float delay;

    private Transform playerTransform;
    private Transform corpse;
    private Vector3 lastCorpsePosition;

    private float patrolSpeed = 1.0f; // Нормальная скорость при патруллировании

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        // The animator sits on a child object, so the transform turned here is the animator's
        // parent.
        transform = animator.transform.parent;
        playerTransform = GameObject.FindWithTag("Player").transform;

        anim.SetBool(HashIDs.Instance().Terrified, true);
        // Actions.SetBool, given a delay argument of 2, turns Terrified off again in a coroutine
        // hosted on a MonoBehaviour of the player object.
        playerTransform.GetComponent<MonoBehaviour>().StartCoroutine(Actions.SetBool(anim, HashIDs.Instance().Terrified, false, 2));

        AiEventsDetector aiEventsDetector = animator.transform.GetComponent<AiEventsDetector>();
        
        corpse = aiEventsDetector.lastNotifier;
		
		// A last seen position reported by the detector wins, and the corpse's current position is
		// only a fallback.
		if(!aiEventsDetector.lastSeenPosition.HasValue){
			lastCorpsePosition = corpse.transform.position;
		}else{
			lastCorpsePosition = aiEventsDetector.lastSeenPosition.Value;
		}

        // The look target keeps the NPC's own height, so LookAt only turns it around the vertical
        // axis.
        Vector3 lookPos = new Vector3(corpse.position.x, transform.position.y, corpse.position.z);
        transform.LookAt(lookPos);

        SetDestination();

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateExit(animator, stateInfo, layerIndex);

        anim.SetBool(HashIDs.Instance().NervousLook, false);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (delay > 0) {
            delay -= Time.deltaTime;
            return;
        }
        delay = DELAY;

        Patrolling();
    }

    private void Patrolling() {
        nav.speed = patrolSpeed;

        // Если мы дошли до места, где видели труп; a path still being planned has not arrived.
        if (!nav.pathPending && nav.remainingDistance < nav.stoppingDistance) {
            anim.SetBool(HashIDs.Instance().NervousLook, true);            
        }
    }

    private void SetDestination() {
        if (nav.destination != lastCorpsePosition) {
            nav.destination = lastCorpsePosition;
        }
    }
}
