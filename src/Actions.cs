using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Small timed actions, each a coroutine to hand to StartCoroutine.
/// </summary>
public static class Actions {

    public static IEnumerator DelayCall(Action action, float seconds) {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>
    /// Holds the bool on for one frame, so the animator plays the clip once.
    /// </summary>
    public static IEnumerator AnimateOnce(Animator anim, int id) {
        anim.SetBool(id, true);
        yield return null;
        anim.SetBool(id, false);
    }

    public static IEnumerator SetBool(Animator anim, int id, bool value, float seconds) {
        yield return new WaitForSeconds(seconds);
        anim.SetBool(id, value);
    }
}
