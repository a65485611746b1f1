using UnityEngine;

/// <summary>
/// Hands the NPC's walk to its animator each frame: the agent's speed and its turn in degrees.
/// </summary>
public class DoneEnemyAnimation : MonoBehaviour {
    public bool CanDebug;

    private NavMeshAgent nav;
    private DoneAnimatorSetup animSetup;

    void Start() {
        nav = GetComponent<NavMeshAgent>();
        animSetup = new DoneAnimatorSetup(GetComponent<Animator>(), HashIDs.Instance());
    }

    void Update() {
        Vector3 desired = nav.enabled ? nav.desiredVelocity : Vector3.zero;
        // The turn is signed: positive to the right of the facing, negative to the left.
        float angle = Vector3.Angle(transform.forward, desired) * Mathf.Sign(Vector3.Cross(transform.forward, desired).y);
        animSetup.Setup(desired.magnitude, desired == Vector3.zero ? 0 : angle);
    }
}
