/*
 * Data-only component holding an angle and an up direction set in the inspector.
 */
using UnityEngine;

public class StairsDirection : MonoBehaviour {

    public float angle;
    public Vector3 upDirection;
}
