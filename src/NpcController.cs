/*
 * Drives one NPC: its schedule of objects to use through the day, talking, head look-at, death
 * with ragdoll, and leaving the scene. Start claims the first scheduled object and starts a
 * coroutine that moves along the schedule once per second. It does this when the day clock and the
 * time spent using an object allow. Sight and AI reactions go through the child AiEventsDetector,
 * whose Animator is triggered on death. SpawnNpc builds an NPC from metadata before its Start
 * runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class NpcController : BaseUnitController {
    private const float UPDATE_USABLE_DELAY = 1f;

    public event Action<string, GameObject, Color> OnNpcTalk;

    public GameObject[] characterWear;
    public NpcPrefabReferences npcPrefabReferences;
    
    public NpcMeta npcMeta = new NpcMeta();
    public NavMeshAgent navMeshAgent;
    
    public UsableObjectByNPC currenUsableObjectByNPC;
	public UsableObjectAndTimeMeta[] usableObjectsByNPC;
    public bool IsAlive { get; set; }
    public float ElapsedUsingObjTime { get; set; }
    public bool canLookAtPlayer;

    private AiEventsDetector aiEventsDetector;
    private Animator aiStates;
    private PlayerController player;
    private NpcChatResponseList npcChatResponseList;
    /// <summary>
    /// Position in usableObjectsByNPC; it only ever grows, one step per schedule tick.
    /// </summary>
    private int currenUsableObjectIndex = 0;

    void Start() {
        base.Start();
        navMeshAgent.enabled = true;
        IsAlive = true;
        aiEventsDetector = GetComponentInChildren<AiEventsDetector>();
        aiStates = aiEventsDetector.transform.GetComponent<Animator>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        npcChatResponseList = GetComponent<NpcChatResponseList>();
        usableObjectsByNPC = npcMeta.usableObjectAndTimeMeta;
        // Looks up the scheduled object by name in the scene, so the first entry must name an
        // existing object with a UsableObjectByNPC.
        currenUsableObjectByNPC = GameObject.Find(usableObjectsByNPC[currenUsableObjectIndex].usableObject).GetComponent<UsableObjectByNPC>();
        currenUsableObjectByNPC.StartUsing(this);
		StartCoroutine(SelectUsableObject());
    }

    public void CaughtByTeacher() {
        StartCoroutine(MatchKillAnimation());
    }

    /// <summary>
    /// Runs for about 5 seconds of frame time. Each frame it pulls the root towards the player's
    /// TeachersAnchor, matching between 0.2 and 0.6 of the current state's normalized time.
    /// </summary>
    private IEnumerator MatchKillAnimation() {
        Transform anch = player.transform.FindChild("TeachersAnchor");
        float animLength = 5f;
        while (animLength > 0) {
            animLength -= Time.deltaTime;
            anim.MatchTarget(anch.position, anch.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), 0.2f, 0.6f);
            yield return new WaitForEndOfFrame();
        }
    }

    public new void OnTriggerEnter(Collider other) {
        base.OnTriggerEnter(other);
    }

    public new void OnTriggerExit(Collider other) {
        base.OnTriggerExit(other);
    }

    private IEnumerator SelectUsableObject() {
        while (true) {
            // All three conditions are needed. For example, say entry 1 starts at 60 and entry 0
            // needs 30 seconds of use. With timeSinceDayStart at 65 and ElapsedUsingObjTime at 31,
            // the index moves to 1. The last entry is never passed.
            if (IsAlive && currenUsableObjectIndex < usableObjectsByNPC.Length - 1
                && GameController.Instance().timeSinceDayStart >= usableObjectsByNPC[currenUsableObjectIndex + 1].startTime
                && ElapsedUsingObjTime >= usableObjectsByNPC[currenUsableObjectIndex].usingTime) {
                currenUsableObjectIndex++;
                ElapsedUsingObjTime = 0f;
                // The defaults mean that when there was no previous object, the new one is started
                // unpaused. Otherwise the new object takes over the old one's started and paused
                // state.
                bool isStarted = true;
                bool isPaused = false;
                if (currenUsableObjectByNPC != null) {
                    isStarted = currenUsableObjectByNPC.IsStartedForNPC(this);
                    isPaused = currenUsableObjectByNPC.IsPausedForNPC(this);
                    currenUsableObjectByNPC.StopUsing(this);
                }
                currenUsableObjectByNPC = GameObject.Find(usableObjectsByNPC[currenUsableObjectIndex].usableObject).GetComponent<UsableObjectByNPC>();
                if (isStarted) {
                    currenUsableObjectByNPC.StartUsing(this);
                    currenUsableObjectByNPC.PauseUsing(this, isPaused);
                }
            }
            yield return new WaitForSeconds(UPDATE_USABLE_DELAY);
        }
    }
 
    public void Die(float delay) {
        IsAlive = false;
        // IsAlive goes false at once, so the detector reports this NPC as a body on its next
        // check.
        currenUsableObjectByNPC.StopUsing(this);
        if (navMeshAgent != null && navMeshAgent.enabled)
            navMeshAgent.Stop();
        aiStates.SetTrigger(hash.OnDied);

        // The physical switch waits for the delay, leaving time for the death animation. The
        // capsule is laid along the Z axis as a trigger, the ragdoll takes over, and the
        // NavMeshAgent is destroyed.
        StartCoroutine(Actions.DelayCall(() => {
            CapsuleCollider capsule = GetComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.1f, -0.7f);
            capsule.direction = 2;
            capsule.isTrigger = true;
            npcPrefabReferences.RagdollSetActive(true);
            GetComponent<DoneEnemyAnimation>().enabled = false;

            Destroy(navMeshAgent);
            StartCoroutine(MovePositionToRagdoll());
        }, delay));

        // Called right away rather than inside the delayed action.
        GameController.Instance().NotifyNpcDied(this);
    }
    
	/// <summary>
	/// Repeats every ROTATION_DAMP seconds after death.
	/// </summary>
	private IEnumerator MovePositionToRagdoll() {
		while (true) {
			Vector3 hipsDelta = npcPrefabReferences.pelvis.transform.position - cachedTransform.position;
			cachedTransform.position = npcPrefabReferences.pelvis.transform.position;
			// The root moves onto the pelvis. The pelvis, read after that move, is then shifted
			// back by the same offset. With the root at (0,0,0) and the pelvis at (2,0,0), the
			// offset is (2,0,0) and the root goes to (2,0,0).
			npcPrefabReferences.pelvis.transform.position = npcPrefabReferences.pelvis.transform.position - hipsDelta;
			yield return new WaitForSeconds(ROTATION_DAMP);
		}
    }

    /// <summary>
    /// Goes to the detector overload that also records lastSeenPosition.
    /// </summary>
    public void CallToSeeCorpse(Transform trans, Vector3 lastSeenPosition) {
        aiEventsDetector.OnCorpse(trans, lastSeenPosition);
    }

    #region Conversation
    public float TalkTerrified() {
        string response = npcChatResponseList.terrifiedResponses[UnityEngine.Random.Range(0, npcChatResponseList.terrifiedResponses.Length)];
        return Talk(response, SpeechBubble.red);
    }

    public float TalkTerrifiedSenpai() {
        string response = npcChatResponseList.terrifiedResponsesSenpai[UnityEngine.Random.Range(0, npcChatResponseList.terrifiedResponsesSenpai.Length)];
        return Talk(response, SpeechBubble.red);
    }

    public float TalkStrange(AiEventsDetector.PlayerStrangeAppearance value) {
        string response = string.Empty;
        switch (value) {
            case AiEventsDetector.PlayerStrangeAppearance.Weapon:
                response = npcChatResponseList.strangeResponses[UnityEngine.Random.Range(0, npcChatResponseList.strangeResponses.Length)];
                break;
            case AiEventsDetector.PlayerStrangeAppearance.Insanity:
                // No response is chosen here, so Talk is called with an empty string.
                break;
            default:
                break;
        }
        return Talk(response, SpeechBubble.yellow);
    }

    public float Talk() {
        string response = npcChatResponseList.responses[UnityEngine.Random.Range(0, npcChatResponseList.responses.Length)];
        return Talk(response, SpeechBubble.white);
    }

    /// <summary>
    /// Returns the 3.27 second talk length, so callers can wait as long as the speech lasts. The
    /// Talk animator flag is cleared after that same delay.
    /// </summary>
    public float Talk(string text, Color color) {
        float delay = 3.27f;
        anim.SetBool(hash.Talk, true);

        StartCoroutine(Actions.DelayCall(() => {
            anim.SetBool(hash.Talk, false);
        }, delay));
        if (OnNpcTalk != null)
            OnNpcTalk(text, gameObject, color);
        return delay;
    }
    #endregion

    void OnAnimatorIK() {
        // This eases the weight rather than jumping it. With lookWeight at 0, deltaTime at 0.02
        // and lookSmoother at 10, t is 0.2, so the weight becomes 0.2. The target is always the
        // player's head.
        lookWeight = Mathf.Lerp(lookWeight, canLookAtPlayer ? 1 : (float)0, Time.deltaTime * lookSmoother);
        anim.SetLookAtWeight(lookWeight);
        anim.SetLookAtPosition(player.CurrentAppearance.head.position);
    }

    public AiEventsDetector GetAiEventsDetector() {
        return aiEventsDetector;
    }

    public void StartDialog(bool value) {
        aiEventsDetector.StartDialog(value);
    }

    public void GoHome() {
        StartCoroutine(Actions.DelayCall(() => {
            currenUsableObjectByNPC.StopUsing(this);
            // Destroying the NPC raises no trigger exit, so the player lets go of it by hand.
            PlayerController player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
            // Must run before Destroy, while the collider still exists.
            player.OnTriggerExit(GetComponent<Collider>());
            if (tag == "Senpai") {
                player.SenpaiNear(false);
            }
            Destroy(gameObject);
        }, 0));
    }

    public static void SpawnNpc(NpcMeta meta) {
        GameObject template = Instantiate(Resources.Load("NPC-Default") as GameObject) as GameObject;
        NpcController npcController = template.GetComponent<NpcController>();
        template.name += meta.name;
        // Assigned right after Instantiate, so Start reads this metadata's schedule rather than
        // the prefab's.
        npcController.npcMeta = meta;
        npcController.characterWear[meta.wear].SetActive(true);
        template.tag = meta.tag;
        template.transform.position = new Vector3(meta.x, meta.y, meta.z);
    }

    public void ChangeWear(WearTypes type) {
        foreach (GameObject wear in characterWear) {
            wear.SetActive(false);
        }
        // The WearTypes order must match the characterWear array order, because the enum value is
        // used as the index: teacher is 4.
        characterWear[(int)type].SetActive(true);
        npcMeta.wear = (int)type;
    }

    public enum WearTypes {
        girlSchool = 0,
        girlSport,
        boySchool,
        boySport,
        teacher
    }

}
