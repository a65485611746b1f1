using UnityEngine;

/// <summary>
/// A weapon lying in the world, tagged Weapon, and the kills made with each kind.
/// </summary>
public class Weapon : MonoBehaviour {

    /// <summary>
    /// The order is the index into each appearance's weapons array; the shovel must stay 3.
    /// </summary>
    public enum WeaponType {
        empty,
        kitchenKnife,
        screwdriver,
        shovel,
        baseballBat
    }

    public WeaponType weaponType;

    /// <summary>
    /// Big weapons are not carried in the inventory; switching away from one drops it.
    /// </summary>
    public static bool IsBigWeapon(WeaponType type) {
        return type == WeaponType.shovel || type == WeaponType.baseballBat;
    }

    public static string WeaponResourcePath(WeaponType type) {
        return type == WeaponType.empty ? string.Empty : "Weapons/" + type;
    }

    public static float KillWithKnife(MonoBehaviour killer, Animator anim, Transform target, HashIDs hash) {
        return Kill(killer, anim, hash.KnifeKill, target, 0.5f, 2f, true);
    }

    public static float KillWithBat(MonoBehaviour killer, Animator anim, Transform target, HashIDs hash) {
        return Kill(killer, anim, hash.BatKill, target, 1f, 3.5f, false);
    }

    public static float KillWithShovel(MonoBehaviour killer, Animator anim, Transform target, HashIDs hash) {
        return Kill(killer, anim, hash.ShovelKill, target, 0.75f, 2.5f, false);
    }

    /// <summary>
    /// Starts the killer's kill clip; at the blow the victim dies and bleeds where it stands.
    /// Returns the clip's length, for which the killer's input stays locked.
    /// </summary>
    private static float Kill(MonoBehaviour killer, Animator anim, int trigger, Transform target, float blowTime, float length, bool isCut) {
        anim.SetTrigger(trigger);
        NpcController victim = target.GetComponent<NpcController>();
        killer.StartCoroutine(Actions.DelayCall(() => {
            victim.Die(0.5f);
            if (isCut) {
                Effects.Blood1(target.position, target.rotation);
            } else {
                Effects.Blood2(target.position, target.rotation);
            }
        }, blowTime));
        return length;
    }
}
