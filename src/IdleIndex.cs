/*
 * Sets IdleIndex to a random 0 or 1 each time this animator state is entered.
 */
using System;
using UnityEngine;

public class IdleIndex : StateMachineBehaviour {
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("IdleIndex", UnityEngine.Random.Range(0,2));
    }
}
