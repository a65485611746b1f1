/*
 * A dialog with a text label and up to two buttons, whose clicks are passed on to subscribers of
 * two events. OnClose behaves like a click on button two.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class DialogScreen : MonoBehaviour {
    public UILabel textLabel;
    public UILabel button1Label;
    public UILabel button2Label;

    public event Action OnButton1Clicked;
    public event Action OnButton2Clicked;

    public enum WindowButtonNumber{
        one,
        two
    }

    public void SetNumberOfButtons(WindowButtonNumber windowButtonNumber){
        switch (windowButtonNumber) {
            case WindowButtonNumber.one:
                // One-button mode centers the first button by zeroing its parent's local x and
                // hides the second button's parent.
                button1Label.transform.parent.localPosition = new Vector3(0, button1Label.transform.parent.localPosition.y, button1Label.transform.parent.localPosition.z);
                button2Label.transform.parent.gameObject.SetActive(false);
                break;
            case WindowButtonNumber.two:
                // Two-button mode changes nothing, so it does not bring back a layout hidden by an
                // earlier one-button call.
                break;
        }
    }

    public void ClearEvents(){
        OnButton1Clicked = null;
        OnButton2Clicked = null;
    }

    public void Button1Clicked() {
        if (OnButton1Clicked != null) {
            OnButton1Clicked();
        }
    }

    public void Button2Clicked() {
        if (OnButton2Clicked != null) {
            OnButton2Clicked();
        }
    }

    void OnClose(){
        Button2Clicked();
    }
}
