/*
 * Drives the animated main menu. Awake records where the background and girl start and begins the
 * first drift tween; every later leg starts from where the previous one ended. Start hooks Escape
 * to an exit dialog and dims the buttons that are not usable yet. The remaining public methods are
 * button handlers that open the new-game panel, load a chapter, or pass on to social links and
 * ads.
 */
using System;
using UnityEngine;
using System.Linq;

public class MainScreen : MonoBehaviour
{
    public float shakeIntensity;

    public TweenPosition background;
    public TweenPosition girl;

    public UIButton continueButton;
    public UIButton newGameButton;
    public UIButton achievementsButton;
    public UIButton customizeButton;
    public UIButton settingsButton;

    public GameObject newGamePanel;

    Vector2 initialBackgroundPos;
    Vector2 initialGirlPos;



    void Awake()
    {
        // Rest positions are kept as 2D, so every tween target built from them has z of 0.
        initialBackgroundPos = new Vector2(background.transform.localPosition.x, background.transform.localPosition.y);
        initialGirlPos = new Vector2(girl.transform.localPosition.x, girl.transform.localPosition.y);

        // Starts the first tween leg here, so the menu is already moving when it appears.
        OnBackgroundTweenFinished();
    }

    void Start()
    {
        ScreenController.Instance().OnEscapePressed += OnEscapePressed;

        // Continue, achievements, customize and settings are locked: disabled, and their sprites
        // drawn at half alpha.
        continueButton.enabled = false;
        achievementsButton.enabled = false;
        customizeButton.enabled = false;
        settingsButton.enabled = false;

        continueButton.GetComponent<UISprite>().alpha = 0.5f;
        achievementsButton.GetComponent<UISprite>().alpha = 0.5f;
        customizeButton.GetComponent<UISprite>().alpha = 0.5f;
        settingsButton.GetComponent<UISprite>().alpha = 0.5f;
    }

    void OnEscapePressed()
    {
        newGamePanel.SetActive(false);

        // Shows a two-button dialog where yes quits the application and no just hides the dialog
        // again.
        ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.dialog.exit_game"), I18n.GetString("ui.dialog.yes"), I18n.GetString("ui.dialog.no"), Application.Quit, ScreenController.Instance().HideDialogScreen, DialogScreen.WindowButtonNumber.two);
    }

    public void OnNewGame()
    {
        // Toggles the chapter panel, then swaps the button's sprites so it looks pressed while the
        // panel is open.
        newGamePanel.SetActive(!newGamePanel.active);

        string sprite = newGameButton.normalSprite;
        newGameButton.normalSprite = newGameButton.pressedSprite;
        newGameButton.pressedSprite = sprite;
    }

    public void StartNewChapter()
    {
        int chapter = 1;
        // The clicked button's name holds the chapter number; TryParse writes 0 when the name is
        // not numeric.
        int.TryParse(UIButton.current.name, out chapter);

        GameController.LoadLevel(chapter);
    }

    public void OnExit()
    {
        OnEscapePressed();
    }

    #region Tween
    public void OnBackgroundTweenFinished()
    {
        // A random point within radius 1, shared by both layers so they drift in the same
        // direction.
        Vector2 offset = UnityEngine.Random.insideUnitCircle;
        UpdateTween(background, initialBackgroundPos, offset, shakeIntensity);
        // The girl moves half as far as the background, which gives a parallax depth effect.
        UpdateTween(girl, initialGirlPos, offset, shakeIntensity * 0.5f);
    }

    public static void UpdateTween(TweenPosition t, Vector3 initialPos, Vector3 offset, float intensity)
    {
        // Chains legs: the new start is the old target, so motion never jumps back. With intensity
        // 10, the target lies up to 10 units from the rest position.
        t.from = t.to;
        t.to = initialPos + (Vector3)offset * intensity;
        t.ResetToBeginning();
        t.PlayForward();
    }
    #endregion

    #region Social Media
    public void OpenFacebook()
    {
        GameController.OpenFacebook();
    }

    public void OpenTwitter()
    {
        GameController.OpenTwitter();
    }

    public void OpenYoutube()
    {
        GameController.OpenYoutube();
    }

    public void OnAds()
    {
        AdsController.Instance().ShowAds();
    }
    #endregion
}
