/*
 * Keeps the ids the characters' animators are driven by as public ints, hashed once from their
 * strings when the component is created, so callers hand the animator an int rather than a name.
 * Each string must match the parameter or state name in the animator controller, or its id matches
 * nothing there. Being public fields of a MonoBehaviour, they are serialized by Unity, so a value
 * saved on the component in the scene replaces the one computed here.
 */
using UnityEngine;

/// <summary>
/// Animator parameter and state ids, each the hash of its own name. Sits on the object tagged
/// GameController.
/// </summary>
public class HashIDs : MonoBehaviour {

    // Parameters of the characters' animators.
    public int speedFloat = Animator.StringToHash("speedFloat");
    public int rotateFloat = Animator.StringToHash("rotateFloat");
    public int HasWeapon = Animator.StringToHash("HasWeapon");
    public int Pick = Animator.StringToHash("Pick");
    public int Drag = Animator.StringToHash("Drag");
    public int ShovelDig = Animator.StringToHash("ShovelDig");
    public int HitWall = Animator.StringToHash("HitWall");
    public int Turn180L = Animator.StringToHash("Turn180L");
    public int Turn180R = Animator.StringToHash("Turn180R");
    public int StopLeftWalk = Animator.StringToHash("StopLeftWalk");
    public int StopRightWalk = Animator.StringToHash("StopRightWalk");
    public int StopLeftRun = Animator.StringToHash("StopLeftRun");
    public int StopRightRun = Animator.StringToHash("StopRightRun");
    public int Embarrassed = Animator.StringToHash("Embarrassed");
    public int Terrified = Animator.StringToHash("Terrified");
    public int NervousLook = Animator.StringToHash("NervousLook");
    public int Talk = Animator.StringToHash("Talk");
    public int Assassination = Animator.StringToHash("Assassination");
    public int Sit = Animator.StringToHash("Sit");
    public int SitDesk = Animator.StringToHash("SitDesk");
    public int SitDrink = Animator.StringToHash("SitDrink");
    public int SitComputer = Animator.StringToHash("SitComputer");
    public int SitRead = Animator.StringToHash("SitRead");
    /// <summary>
    /// Weapon.Kill sets these three as the killer's trigger, through KillWithKnife, KillWithBat and
    /// KillWithShovel.
    /// </summary>
    public int KnifeKill = Animator.StringToHash("KnifeKill");
    public int BatKill = Animator.StringToHash("BatKill");
    public int ShovelKill = Animator.StringToHash("ShovelKill");

    // Triggers and states of the NPCs' AI state machines.
    public int OnCorpse = Animator.StringToHash("OnCorpse");
    public int OnMurder = Animator.StringToHash("OnMurder");
    public int OnDied = Animator.StringToHash("OnDied");
    public int NormalState = Animator.StringToHash("NormalState");

    /// <summary>
    /// Searches the scene for the tagged object on every call, so hold the result, as
    /// DoneEnemyAnimation does in Start.
    /// </summary>
    public static HashIDs Instance() {
        return GameObject.FindWithTag("GameController").GetComponent<HashIDs>();
    }
}
