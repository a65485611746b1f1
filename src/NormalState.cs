/*
 * The default NPC behaviour. It hooks two detector events. A dialog start turns the NPC toward the
 * player and pauses the object it is using, and the dialog's end resumes it. A strange appearance
 * makes the NPC look at the player for two seconds and say a line, at most once every 10 seconds.
 * Updates are throttled to about once per second.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Default NPC state. It does not call base.OnStateEnter; references come from Init, which runs
/// while nav is null: at first, and again on entering after the state was left.
/// </summary>
public class NormalState : BaseState {

    private const float DELAY = 1.0f;
    private float delay;

    private Transform playerTransform;

    private float patrolTimer;
    private int wayPointIndex;

    private Coroutine pauseUsingRoutine;

    private bool canTalkStrange = true;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (nav == null) {
            Init(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (delay > 0) {
            delay -= Time.deltaTime;
            return;
        }
        delay = DELAY;
        // If no NavMeshAgent is found, nav stays null and Init runs again here at the next
        // throttled update.
        if (nav == null) {
            Init(animator);
        }
    }

    private void Init(Animator animator) {

        aiEventsDetector = animator.GetComponent<AiEventsDetector>();
        aiEventsDetector.OnPlayerStrangeAppearance += OnPlayerStrangeAppearance;
        aiEventsDetector.OnPlayerStartedDialog += OnPlayerStartedDialog;

        // The NPC's own Animator, controller, transform and agent are all read from the parent of
        // the animator's object.
        anim = animator.transform.parent.GetComponent<Animator>();
        npcController = animator.transform.parent.GetComponent<NpcController>();

        transform = animator.transform.parent;
        playerTransform = GameObject.FindWithTag("Player").transform;

        nav = animator.transform.parent.gameObject.GetComponent<NavMeshAgent>();

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateExit(animator, stateInfo, layerIndex);

        anim.SetBool(HashIDs.Instance().Talk, false);

        // currenUsableObjectByNPC must be set when the state is left, because its use is stopped
        // here.
        npcController.currenUsableObjectByNPC.StopUsing(npcController);

        aiEventsDetector.OnPlayerStrangeAppearance -= OnPlayerStrangeAppearance;
        aiEventsDetector.OnPlayerStartedDialog -= OnPlayerStartedDialog;
        // Init subscribes again when the state is entered again.
        nav = null;
    }

    /// <summary>
    /// true pauses the used object, halts the agent by setting its speed to zero, and turns the NPC
    /// toward the player on the horizontal plane. false only resumes the object and leaves
    /// nav.speed at zero.
    /// </summary>
    private void OnPlayerStartedDialog(bool value) {
        npcController.canLookAtPlayer = value;

        if (value) {
            npcController.currenUsableObjectByNPC.PauseUsing(npcController, true); // pause using
            if (nav != null) {
                nav.speed = 0; // stop the agent
            }
            transform.LookAt(new Vector3(playerTransform.position.x, transform.position.y, playerTransform.position.z));
        } else {
            npcController.currenUsableObjectByNPC.PauseUsing(npcController, false);
        }
    }

    private void OnPlayerStrangeAppearance(AiEventsDetector.PlayerStrangeAppearance value) {

        npcController.canLookAtPlayer = true;

        // canTalkStrange is cleared here and set back by TalkStrangeDelay after 10 seconds, so
        // events inside that window stay silent.
        if (canTalkStrange) {
            canTalkStrange = false;
            npcController.TalkStrange(value);
            npcController.StartCoroutine(TalkStrangeDelay());
        }

        // Each event restarts the two second timer, so the NPC keeps looking at the player until 2
        // seconds pass without another event.
        if (pauseUsingRoutine != null)
            npcController.StopCoroutine(pauseUsingRoutine);
        pauseUsingRoutine = npcController.StartCoroutine(ResumeUsing());
    }

    private IEnumerator ResumeUsing() {
        float delay = 2;
        yield return new WaitForSeconds(delay);

        npcController.canLookAtPlayer = false;
    }

    private IEnumerator TalkStrangeDelay() {
        yield return new WaitForSeconds(10);
        canTalkStrange = true;
    }
}
