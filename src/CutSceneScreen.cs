/*
 * Steps through a sequence of frame objects with a localized caption for each. Every OnNextStep
 * plays the previous frame's alpha tween, removes its CallbackTimer and activates the next frame.
 * After the last frame, or on skip, it raises OnCloseScreen, plays its own alpha tween and
 * destroys itself one second later.
 */
using System;
using UnityEngine;

public class CutSceneScreen : MonoBehaviour {

    public event Action OnCloseScreen;

    private int step = 0;

    public UIPanel textPanel;
    public UILabel textLabel;

    public GameObject[] stepFrames;

	void Start () {
        OnNextStep();
	}
	
    public void OnNextStep() {
        // step counts the frames already shown. With three frames, calls one to three show frames
        // 0 to 2, and the fourth call closes the screen.
        if (stepFrames.Length > step) {
            if (step > 0) {
                stepFrames[step - 1].GetComponent<TweenAlpha>().PlayForward();
                CallbackTimer timer = stepFrames[step - 1].GetComponent<CallbackTimer>();
                if (timer != null) {
                    Destroy(timer);
                }
            }
            stepFrames[step].SetActive(true);
            step++;

            UpdateTextLabel();
        } else {
            CloseScreen();
        }
    }

    private void CloseScreen() {
        if (OnCloseScreen != null) {
            OnCloseScreen();
        }
        Destroy(gameObject, 1f);
        GetComponent<TweenAlpha>().PlayForward();
    }

    private void UpdateTextLabel() {
        // step has already been incremented, so keys start at 1. For example, level 2 and step 1
        // give "ui.cutscene.2-1".
        string defKey = string.Format("ui.cutscene.{0}-{1}", GameController.levelIndex, step);

        string localizeString = I18n.GetString(defKey);

        // A lookup that returns the key itself counts as missing and hides the caption panel.
        if (localizeString != defKey) {
            textPanel.gameObject.SetActive(true);
            textLabel.text = localizeString;
        }else
            textPanel.gameObject.SetActive(false);

    }

    public void OnSkip() {
        CloseScreen();
    }
}
