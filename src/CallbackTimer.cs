/*
 * Waits delay seconds of unscaled time, then sends methodName to onFinished and destroys only this
 * component.
 */
using UnityEngine;

public class CallbackTimer : MonoBehaviour {

    public float delay;
    public MonoBehaviour onFinished;
    public string methodName;

    void Update()
    {
        delay -= Time.unscaledDeltaTime;
        if(delay < 0)
        {
            onFinished.SendMessage(methodName);
            Destroy(this);
        }
    }
}
