using UnityEngine;

/// <summary>
/// Parts of an NPC's body: the limbs a body is dragged by, the items held while sitting (0 drink,
/// 2 book) and the pelvis the ragdoll hangs from.
/// </summary>
public class NpcPrefabReferences : MonoBehaviour {
    public Transform[] draggableLimbs;
    public GameObject[] handItems;
    public Transform pelvis;

    /// <summary>
    /// On, the limbs' bodies go loose and the body's animator stops; off, both come back.
    /// </summary>
    public void RagdollSetActive(bool value) {
        foreach (Transform limb in draggableLimbs) {
            limb.GetComponent<Rigidbody>().isKinematic = !value;
        }
        GetComponent<Animator>().enabled = !value;
    }
}
