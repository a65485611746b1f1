/*
 * Virtual joystick for NGUI touch input. A press places the background and knob at the touch
 * point. Drags move the knob, but never farther than maxDist from the press point. GetDirection
 * turns the offset into a vector of length at most 1. Positions are converted from screen pixels,
 * measured from screen centre, to UI units by minHeight / Screen.height.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {

    private const int NO_TOUCH = -1;

    public GameObject joystickImage;
    public GameObject joystickBG;
    private bool isPressed;

    /// <summary>
    /// The touch ID that owns the joystick, or NO_TOUCH when none does; other fingers are ignored
    /// until release.
    /// </summary>
    private int touchIndex = NO_TOUCH;

    private float maxDist;
    private float minHeight;
    private Vector3 initialPos;

    void Awake()
    {
        minHeight = GameObject.Find("UI Root").GetComponent<UIRoot>().minimumHeight;
        joystickImage = GameObject.Find("joystickImage");
        joystickBG = GameObject.Find("joystickBG");

        // Screen.height / 7 is integer division. Example: height 1080 and minHeight 720 give 154 *
        // 0.667, about 102.7 UI units, used as both the background size and the knob's reach.
        maxDist = (Screen.height / 7)*(minHeight / Screen.height);
        joystickBG.GetComponent<UITexture>().SetDimensions((int)maxDist, (int)maxDist);
    }

    void OnDrag(Vector2 delta)
    {
        if (isPressed && (touchIndex == NO_TOUCH || touchIndex == UICamera.currentTouchID))
        {
            // Puts the knob at the scaled touch point, pulled back to within maxDist of the press
            // point.
            joystickImage.transform.localPosition =
                initialPos -
                    Vector3.ClampMagnitude(
                        initialPos -((new Vector3(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f)) * (minHeight / Screen.height)),
                        maxDist
                        );
        }
    }

    void OnPress(bool value)
    {
        if(touchIndex == NO_TOUCH || touchIndex == UICamera.currentTouchID)
        {
            isPressed = value;
            if (value)
            {
                touchIndex = UICamera.currentTouchID;

                Transform bg = joystickBG.transform;
                initialPos = (Vector3)(
                    (UICamera.currentTouch.pos - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f))
                    * (minHeight / Screen.height));

                joystickImage.transform.localPosition = initialPos;
                bg.localPosition = initialPos;
            }
            else
            {
                touchIndex = NO_TOUCH;
                joystickImage.transform.localPosition = initialPos;
            }
        }
    }

    public Vector2 GetDirection()
    {
        if (!isPressed)
        {
            return Vector2.zero;
        }

        // The offset points from the knob back to the press point and is divided by maxDist.
        // Example: maxDist 100 and the knob 50 units to the right give (-0.5, 0).
        return Vector2.ClampMagnitude(initialPos - joystickImage.transform.localPosition, maxDist) / maxDist;
    }

    public void Reset()
    {
        isPressed = false;
        touchIndex = NO_TOUCH;
        joystickImage.transform.localPosition = initialPos;
    }
}
