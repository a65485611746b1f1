/*
 * Destroys its own GameObject delay seconds after Start, 3 by default.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
    public float delay = 3;
    void Start () {
        Destroy(gameObject, delay);
    }
}
