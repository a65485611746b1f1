using UnityEngine;

/// <summary>
/// Student reaction to a murder: runs between flee waypoints, spreads the panic to visible NPCs and
/// calls one teacher to the corpse.
/// </summary>
public class MurderState : BaseState {

    private const float DELAY = 1.0f;
    private float delay;

    /// <summary>
    /// Патруллирующие вейпоинты по карте
    /// </summary>
    public Transform[] patrolWayPoints;        // Вейпоинты по карте, по которым можно убегать
    private int wayPointIndex;                 // Текущий индекс вейпоинта в массиве

    private Transform playerTransform;         // Ссылка на игрока

    private bool hasNotifiedTeacher;           // Учитель уже знает, что ученик рядом - !с обнаруженным телом!

    private Transform corpse;
    private Vector3 lastCorpsePosition;

    private float patrolSpeed = 0.9f;           // Нормальная скорость при патруллировании
    public float patrolWaitTime = 1f;          // Время, в течение которого он ждет после достижения вейпоинта

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        corpse = aiEventsDetector.lastNotifier;
        // The position is taken once, on entry; the teacher call and OnCorpse both use it, not the
        // body's live position.
        lastCorpsePosition = corpse.transform.position;

        // Paired with the unsubscribe in OnStateExit so handlers don't pile up when the state is
        // entered again.
        aiEventsDetector.OnTeacherNear += OnTeacherNear;

        patrolWayPoints = GameObject.FindWithTag("GameController").GetComponent<Waypoints>().GetWaypoints();
        playerTransform = GameObject.FindWithTag("Player").transform;

        SetDestination();
        anim.SetBool(HashIDs.Instance().Terrified, true);
        anim.GetComponent<MonoBehaviour>().StartCoroutine(Actions.SetBool(anim, HashIDs.Instance().Terrified, false, 2));
        // Senpai uses its own terrified line and calls GameController.SenpaiScared 2 seconds
        // later; every other NPC uses TalkTerrified.
        if(npcController.tag == "Senpai"){
            npcController.TalkTerrifiedSenpai(); 
            // Дождаться когда монолог закончится и экран покроется черным
            npcController.StartCoroutine(Actions.DelayCall(() => { GameController.Instance().SenpaiScared();}, 2));
        }
        else npcController.TalkTerrified();

        Transform anchor = animator.transform.GetComponent<AiEventsDetector>().lastNotifier;

        Vector3 lookPos = new Vector3(anchor.position.x, transform.position.y, anchor.position.z);
        transform.LookAt(lookPos);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        aiEventsDetector.OnTeacherNear -= OnTeacherNear;
        base.OnStateExit(animator, stateInfo, layerIndex);
    }


    /// <summary>
    /// Событие "Когда рядом появился учитель" происходит только один раз
    /// </summary>
    /// <param name="teacher">учитель</param>
    private void OnTeacherNear(NpcController teacher) {
        // The flag is only ever set to true, so only the first teacher who comes near is called to
        // the corpse.
        if (!hasNotifiedTeacher) {
            // Вызвать учителя
            hasNotifiedTeacher = true;
            CallTeacherToSeeCorpse(teacher, corpse, lastCorpsePosition, aiEventsDetector.sightRadius);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (delay > 0) {
            delay -= Time.deltaTime;
            return;
        }
        // The update logic runs at most once per second.
        delay = DELAY;

        Patrolling();
        TellEveryoneToRun();
    }

    private void Patrolling() {

        nav.speed = patrolSpeed;

        // On arrival the student stays terrified if the player is more than 5 units away.
        // Otherwise it heads for the waypoint with the longest path. A path still being planned has
        // not arrived.
        if (nav.enabled && !nav.pathPending && nav.remainingDistance < nav.stoppingDistance) {
            if (IsPlayerFar()) {
                anim.SetBool(HashIDs.Instance().Terrified, true);
            } else {
                anim.SetBool(HashIDs.Instance().Terrified, false);

                // Starting at float.MinValue means the first waypoint always replaces it.
                float maxDistToNearestObject = float.MinValue; // Максимально возможная дистанция
                int indexWithMaxDist = 0;
                for (int i = 0; i < patrolWayPoints.Length; i++) {
                    float newDist = CalculatePathLength(patrolWayPoints[i].position);
                    if (newDist > maxDistToNearestObject) {
                        maxDistToNearestObject = newDist;
                        indexWithMaxDist = i;
                    }
                }

                wayPointIndex = indexWithMaxDist;
                SetDestination();
            }
        }
    }

    /// <summary>
    /// Сказать всем видимым людям бежать в сторону трупа
    /// </summary>
    private void TellEveryoneToRun() {
        // NPCs that are dead or have already left the normal AI state are skipped, so nobody is
        // triggered twice.
        foreach (Collider target in aiEventsDetector.collidersInFieldOfView) {
            NpcController npcController = target.GetComponent<NpcController>();
            if (npcController != null && npcController.IsAlive && npcController.GetAiEventsDetector().IsInNormaAiState()) {
                // Students, Senpai and Target flee. Teachers are sent to the recorded corpse
                // position. Other tags are ignored.
                if (npcController.tag == "NPC" || npcController.tag == "Senpai" || npcController.tag == "Target") {
                    npcController.GetAiEventsDetector().OnMurder(corpse);
                } else if (npcController.tag == "Teacher") {
                    npcController.GetAiEventsDetector().OnCorpse(corpse, lastCorpsePosition);
                }
            }
        }
    }

    /// <summary>
    /// Находится ли игрок далеко
    /// </summary>
    private bool IsPlayerFar() {
        return Vector3.Distance(transform.position, playerTransform.position) > 5;
    }

    private void SetDestination() {
        // Does nothing while the agent is disabled. wayPointIndex must stay inside
        // patrolWayPoints.
        if (nav.enabled && nav.destination != patrolWayPoints[wayPointIndex].position) {
            nav.destination = patrolWayPoints[wayPointIndex].position;
        }
    }

}
