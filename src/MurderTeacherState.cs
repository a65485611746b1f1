/*
 * Animator state for a teacher who has found a corpse and goes for the player. On entry the NPC is
 * marked terrified, faces the corpse and heads for the player's TeachersAnchor child. Every 0.25
 * seconds it aims at that anchor again. On its first arrival it triggers the assassination
 * animation, tells both the player and its own controller that the player was caught, and stops
 * steering.
 */
using UnityEngine;

public class MurderTeacherState : BaseState {

    private const float DELAY = 0.25f;
    private float delay;

    private Transform playerTransform;
    private Transform corpse;
    private Vector3 lastCorpsePosition;

    private Transform teachersAnchor;

    private float patrolSpeed = 1.1f; // Нормальная скорость при патруллировании

    private bool isKnockOutStarted;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        // The animator object is a child, so turning and movement apply to its parent.
        transform = animator.transform.parent;
        playerTransform = GameObject.FindWithTag("Player").transform;
        teachersAnchor = playerTransform.FindChild("TeachersAnchor");

        anim.SetBool(HashIDs.Instance().Terrified, true);
        // Actions.SetBool, given a delay argument of 3, turns Terrified off in a coroutine hosted
        // on a MonoBehaviour of the player object.
        playerTransform.GetComponent<MonoBehaviour>().StartCoroutine(Actions.SetBool(anim, HashIDs.Instance().Terrified, false, 3));

        corpse = animator.transform.GetComponent<AiEventsDetector>().lastNotifier;
        lastCorpsePosition = corpse.transform.position;

        // The look target keeps the NPC's height, so LookAt only turns it around the vertical
        // axis.
        Vector3 lookPos = new Vector3(corpse.position.x, transform.position.y, corpse.position.z);
        transform.LookAt(lookPos);

        SetDestination();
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

        // isKnockOutStarted lets the capture happen only once. After that the agent gets no new
        // speed or destination. A path still being planned has not arrived.
        if (nav.enabled && !nav.pathPending && nav.remainingDistance < nav.stoppingDistance && !isKnockOutStarted) {
            isKnockOutStarted = true;
            anim.SetTrigger(HashIDs.Instance().Assassination);
            playerTransform.GetComponent<PlayerController>().CaughtByTeacher();
            // Делаем учителя Кинематиком чтобы не двигать его во время удара
            npcController.GetComponent<Rigidbody>().isKinematic = true;
            npcController.CaughtByTeacher();
        }

        if (nav.enabled && !isKnockOutStarted) {

            nav.speed = patrolSpeed;

            SetDestination();

        }
    }

    private void SetDestination() {
        // The anchor moves with the player, so the destination is checked on every update. It is
        // assigned only when it differs, because each assignment makes the agent plan a new path.
        if (nav.destination != teachersAnchor.position) {
            nav.destination = teachersAnchor.position;
        }
    }
}
