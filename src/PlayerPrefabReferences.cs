using UnityEngine;

/// <summary>
/// Parts of one of the player's appearances. The weapons are indexed by Weapon.WeaponType.
/// </summary>
public class PlayerPrefabReferences : MonoBehaviour {
    public Avatar avatar;
    public Transform head;
    public Transform leftFoot;
    public Transform rightFoot;
    public Transform rightHandWeaponIK;
    public Transform leftHandWeaponIK;
    public GameObject[] weapons;
}
