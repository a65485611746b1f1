/*
 * Writes speed and rotation values into an Animator through hashed parameter IDs, smoothing only
 * the rotation.
 */
using UnityEngine;

public class DoneAnimatorSetup {
    private Animator anim;
    private HashIDs hash;

    public float speedDampTime = 0.1f; // Скорость
    public float angularSpeedDampTime = 0.1f; // Поворот
    public float angleResponseTime = 0.6f; // Колличество времени после которого рассчитывается угол

    public DoneAnimatorSetup(Animator animator, HashIDs hashIDs) {
        anim = animator;
        hash = hashIDs;
    }

    public void Setup(float speed, float angle){
        float angularSpeed = angle;

        // Speed is set at once, while rotation moves toward the angle using angularSpeedDampTime
        // and the frame's deltaTime.
        anim.SetFloat(hash.speedFloat, speed);
        anim.SetFloat(hash.rotateFloat, angularSpeed, angularSpeedDampTime, Time.deltaTime);

        // Needs a DoneEnemyAnimation on the animator's object, and logs only when its CanDebug is
        // true.
        if (anim.GetComponent<DoneEnemyAnimation>().CanDebug)
            Debug.Log(string.Format("speed={0},  rotation={1}", speed, angularSpeed));
    }
}
