using UnityEngine;
using System;

/// <summary>
/// Shared base of the player and the NPCs: cached transform, animator and hash ids, footstep events
/// while moving, and the vertical speed on stairs.
/// </summary>
public class BaseUnitController : MonoBehaviour {
    protected const float ROTATION_DAMP = 0.3f;

    public Animator anim;
    public Transform cachedTransform;

    protected HashIDs hash;
    protected float lookWeight;
    protected float lookSmoother = 3f;

    public event Action OnFootStep;

    private StairsDirection stairs;

    protected void Start() {
        cachedTransform = transform;
        anim = GetComponent<Animator>();
        hash = HashIDs.Instance();
    }

    protected void Update() {
        if (OnFootStep != null && anim.GetFloat(hash.speedFloat) > 0) {
            OnFootStep();
        }
    }

    /// <summary>
    /// On stairs the rigidbody climbs while it moves along upDirection and descends while it moves
    /// against it, at the slope's angle.
    /// </summary>
    protected void FixedUpdate() {
        if (stairs == null) {
            return;
        }
        Rigidbody body = GetComponent<Rigidbody>();
        Vector3 velocity = body.velocity;
        float along = Vector3.Dot(new Vector3(velocity.x, 0, velocity.z), stairs.upDirection.normalized);
        velocity.y = along * Mathf.Tan(stairs.angle * Mathf.Deg2Rad);
        body.velocity = velocity;
    }

    public void OnTriggerEnter(Collider other) {
        StairsDirection stairsDirection = other.GetComponent<StairsDirection>();
        if (stairsDirection != null) {
            stairs = stairsDirection;
        }
    }

    public void OnTriggerExit(Collider other) {
        if (stairs != null && other.GetComponent<StairsDirection>() == stairs) {
            stairs = null;
        }
    }
}
