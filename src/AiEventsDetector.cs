/*
 * Watches the NPC's surroundings and turns what it sees into Animator triggers and events. Trigger
 * enter and exit keep a list of tagged colliders in range. Once per second a coroutine filters
 * that list by view angle, then uses a raycast to check line of sight. A visible dead NPC sets the
 * murder or corpse trigger, a live teacher raises OnTeacherNear, and an armed player raises
 * OnPlayerStrangeAppearance. The owning NpcController calls OnCorpse and StartDialog from outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AiEventsDetector : MonoBehaviour {
    private const float AI_SIGHT_INTERVAL = 1;
    private const int NEAR_BODY_DIST = 4;

    private PlayerController player;
    private HashIDs hash;
    Animator aiStateMachine;           // Reference to the animator which will in turn be notified.

    /// <summary>
    /// Tagged colliders inside this object's trigger, kept by OnTriggerEnter and OnTriggerExit;
    /// List.Add does not reject duplicates.
    /// </summary>
    private List<Collider> colliders = new List<Collider>();

    public event Action<NpcController> OnTeacherNear;
    public event Action<PlayerStrangeAppearance> OnPlayerStrangeAppearance;
    public event Action<bool> OnPlayerStartedDialog;

    public Transform lastNotifier;                     // Reference to the last transform to notify the character.
    public Vector3? lastSeenPosition;
    public float sightRadius;
    public float fieldOfViewAngle = 180f;
    public List<Collider> collidersInFieldOfView = new List<Collider>();

    void Start() {
        // Half the box collider's X size, so a box 20 units wide gives a radius of 10.
        sightRadius = GetComponent<BoxCollider>().size.x * 0.5f;
        hash = GameObject.FindWithTag("GameController").GetComponent<HashIDs>();
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        aiStateMachine = GetComponent<Animator>();
        StartCoroutine(CheckForEvents());
    }

    void OnDestroy() {
        StopAllCoroutines();
    }

    IEnumerator CheckForEvents() {
        while (true) {
            yield return new WaitForSeconds(AI_SIGHT_INTERVAL);
            // Rebuilt from scratch on every pass, so it holds only what was in view during the
            // most recent one-second check.
            collidersInFieldOfView.Clear();

            foreach (Collider c in colliders) {
                if (!IsInFieldOfView(c))
                    continue;

                collidersInFieldOfView.Add(c);

                // The dead check comes first and ends with continue, so a dead teacher counts as a
                // corpse and never as a teacher. Each of these four tags must carry an
                // NpcController.
                if ((c.tag == "NPC" || c.tag == "Teacher" || c.tag == "Target" || c.tag == "Senpai") && !c.GetComponent<NpcController>().IsAlive) {
                    SeeDead(c);
                    continue;
                }

                if (c.tag == "Teacher" && c.GetComponent<NpcController>().IsAlive) {
                    SeeTeacher(c);
                } else if (c.tag == "Player") {
                    SeePlayer(c);
                }
            }
        }
    }

    /// <summary>
    /// With the default 180 degrees, a target 100 degrees off forward is rejected, because it must
    /// be under 90.
    /// </summary>
    private bool IsInFieldOfView(Collider c) {
        if (c == null || transform == null)
            return false;
        Vector3 direction = c.transform.position - transform.position;
        float angle = Vector3.Angle(direction, transform.forward);       
        return angle < fieldOfViewAngle * 0.5f;
    }

    private void SeePlayer(Collider c) {
        if (CheckSight(c) == null && player.HasWeaponInHands() && OnPlayerStrangeAppearance != null) {
            OnPlayerStrangeAppearance(PlayerStrangeAppearance.Weapon);
        }
    }

    private void SeeTeacher(Collider c) {
        if (CheckSight(c) == null && OnTeacherNear != null) {
            OnTeacherNear(c.GetComponent<NpcController>());
        }
    }
    
    private void SeeDead(Collider c) {
        if (CheckSight(c) == null) {
            if (CanLinkPlayerToCrime(c.transform)) {
                OnMurder(c.transform);
            } else {
                OnCorpse(c.transform);
            }
        }
    }

    /// <summary>
    /// Casts from one unit above the target towards one unit above this object, using layer mask
    /// 256. Returns null when nothing on that mask blocks the ray, and each caller treats null as a
    /// clear line of sight.
    /// </summary>
    private Collider CheckSight(Collider c) {
        RaycastHit hit;
        Physics.Raycast(c.transform.position + Vector3.up, transform.position + Vector3.up - (c.transform.position + Vector3.up), out hit, Vector3.Distance(c.transform.position, transform.position), 256);
        Debug.DrawRay(c.transform.position + Vector3.up, transform.position + Vector3.up - (c.transform.position + Vector3.up), Color.red, 0.8f);
        return hit.collider;
    }

    /// <summary>
    /// Only these five tags are tracked; everything else entering the trigger is ignored.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if (other.tag == "NPC" || other.tag == "Teacher" || other.tag == "Player" || other.tag == "Senpai" || other.tag == "Target") {
            colliders.Add(other);
        }
    }
  
    /// <summary>
    /// The player links to the crime only when strictly closer than 4 units to the body: 3.5 counts
    /// as murder, while exactly 4 counts as a plain corpse.
    /// </summary>
    private bool CanLinkPlayerToCrime(Transform target) {
        float dist = Vector3.Distance(player.cachedTransform.position, target.position);
        return dist < NEAR_BODY_DIST; 
    }

    void OnTriggerExit(Collider other){
        if (other.tag == "NPC" || other.tag == "Teacher" || other.tag == "Player" || other.tag == "Senpai" || other.tag == "Target") {
            colliders.Remove(other);
        }
    }

    /// <summary>
    /// Sets nothing if there is no Animator. Otherwise it records the body as the notifier and
    /// marks the player as spotted.
    /// </summary>
    public void OnMurder(Transform trans){
        if (aiStateMachine != null) {
            aiStateMachine.SetTrigger(hash.OnMurder);
            lastNotifier = trans;
            player.Spotted();
        }
    }

    /// <summary>
    /// This overload also stores where the corpse was seen, for callers such as
    /// NpcController.CallToSeeCorpse; the detector's own sight check uses the other overload.
    /// </summary>
    public void OnCorpse(Transform trans, Vector3 lastSeenPosition) {
        lastNotifier = trans;
        this.lastSeenPosition = lastSeenPosition;
        aiStateMachine.SetTrigger(hash.OnCorpse);
    }

    public void OnCorpse(Transform trans) {
        lastNotifier = trans;
        aiStateMachine.SetTrigger(hash.OnCorpse);
    }

    public bool IsInNormaAiState() {
        return aiStateMachine.GetCurrentAnimatorStateInfo(0).shortNameHash == HashIDs.Instance().NormalState;
    }

    public void StartDialog(bool value) {
        if (OnPlayerStartedDialog != null) {
            OnPlayerStartedDialog(value);
        }
    }

    public enum PlayerStrangeAppearance {
        Weapon,
        Insanity
    }
}
