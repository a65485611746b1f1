using UnityEngine;

/// <summary>
/// A place to dig, tagged Grave. Digging opens its hole, which holds the GraveCollisionDetector
/// that counts the bodies dragged into it.
/// </summary>
public class Grave : MonoBehaviour {
    public GameObject hole;

    public void Use() {
        hole.SetActive(true);
    }
}
