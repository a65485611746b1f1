/*
 * Static helpers that load a named blood prefab from Resources and instantiate it at the given
 * position and rotation.
 */
using UnityEngine;

public class Effects : MonoBehaviour {
    public static void Blood1(Vector3 position, Quaternion rotation) {
        GameObject.Instantiate(Resources.Load("Effect-blood5"), position, rotation);
    }

    public static void Blood2(Vector3 position, Quaternion rotation) {
        GameObject.Instantiate(Resources.Load("Effect-blood16"), position, rotation);
    }
}
