/*
 * Central access point for UI screens. It creates the dialog and loading screens from Resources on
 * first use and places them under its own parent. It also toggles a pause screen set in the scene
 * and turns the Escape key into a close action.
 */
using UnityEngine;
using System;

public class ScreenController : MonoBehaviour {

    private GameObject dialogScreen;
    private GameObject loadingScreen;
    public GameObject pauseScreen;

    public event Action OnEscapePressed;

    public static ScreenController Instance() {
        // Searches for the GameObject named ScreenController on every call.
        return GameObject.Find("ScreenController").GetComponent<ScreenController>();
    }

    public void ShowPauseScreen(bool isEnabled, bool canBeClosed = true, Action onClose = null) {
        pauseScreen.SetActive(isEnabled);

        if (isEnabled) {
            PauseScreen script = pauseScreen.GetComponent<PauseScreen>();
            script.canBeClosed = canBeClosed;
            // The callback is added, not assigned, each time the pause screen is shown with
            // isEnabled true.
            script.OnCloseCallback += onClose;
        }
    }

    public void ShowDialogScreen(bool isEnabled, string text = "", string button1Text = "", string button2Text = "", Action OnButton1Clicked = null, Action OnButton2Clicked = null, DialogScreen.WindowButtonNumber windowButtonNumber = DialogScreen.WindowButtonNumber.two) {        
        // The dialog is created only when needed. Once HideDialogScreen destroys it, Unity's null
        // comparison is true again, so the next call loads a fresh one.
        if(dialogScreen == null)
            dialogScreen = LoadScreen("Screens/DialogScreen");

        DialogScreen script = dialogScreen.GetComponent<DialogScreen>();

        // Old handlers are cleared even when hiding, so a hidden dialog keeps no earlier
        // callbacks.
        script.ClearEvents();

        if (isEnabled) {
            script.textLabel.text = text;
            script.button1Label.text = button1Text;
            script.button2Label.text = button2Text;
            script.OnButton1Clicked += OnButton1Clicked;
            script.OnButton2Clicked += OnButton2Clicked;
            script.SetNumberOfButtons(windowButtonNumber);
        }
        
        dialogScreen.SetActive(isEnabled);
    }

    public void HideDialogScreen(){
        GameObject.Destroy(dialogScreen);
    }


    public GameObject ShowLoadingScreen() {

       
        if (loadingScreen == null) {
            loadingScreen = LoadScreen("Screens/LoadingScreen");
        }

        return loadingScreen;

    }

    public GameObject LoadScreen(string path) {
        // Instantiates the prefab found at path and attaches it to this controller's parent at
        // local origin with unit scale. Instantiate fails if no prefab exists at that path.
        GameObject screen = Instantiate(Resources.Load(path) as GameObject) as GameObject;
        screen.transform.parent = transform.parent;
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        return screen;
    }

    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Escape priority: a shown dialog (acts as button 2), then an active pause screen,
            // then subscribers.
            if (dialogScreen != null && dialogScreen.active) {
                dialogScreen.GetComponent<DialogScreen>().Button2Clicked();
            } else if (pauseScreen != null && pauseScreen.active) {
                pauseScreen.GetComponent<PauseScreen>().OnClose();
            } else  {
                if (OnEscapePressed != null) {
                    OnEscapePressed();
                }
            }
        }
    }

}
