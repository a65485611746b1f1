/*
 * Runs the in-game HUD. It listens to GameController, ScreenController and, once
 * SignOnPlayersEvents is called, the player, and turns their events into label text, the action
 * button icon, weapon selector visibility and colour tweens. Two endless coroutines refresh the
 * FPS and schedule labels; the schedule countdown restarts whenever the day schedule changes. The
 * HUD's own input (action button, E key and weapon switching) goes back out through the
 * OnActionButtonClick and OnSwitchWeapon events. Pausing hides most widgets, and the pause
 * screen's close callback restores them.
 */
using UnityEngine;
using System.Collections;

public class HUD : MonoBehaviour
{

    //declare private variables
    private PlayerController player;
    private GameController gameController;

    //decalre public variables
    public Joystick joystick;
    public GameObject fastTimer;
    public GameObject actionButton;
    public GameObject pauseButton;

    public UITexture darkTexture;
    public UITexture redTexture;
    public UITexture fadePinkTexture;
    public UITexture portraitTexture;

    public UISprite portraitCross;

    public UISprite actionButtonIcon;
    public UISprite weaponComponentSprite;

    public UILabel dialogsLabel;
    public UILabel fpsLabel;
    public UILabel versionLabel;
    public UILabel scheduleLabel;
    public UILabel hiddenBodiesLabel;
    public UILabel confessNowLabel;
    public UILabel chatLogLabel;
    public UILabel targetNameLabel;
    public UILabel targetInfoLabel;

    public static HUD Instance()
    {
        // Finds the object named HUD on every call; nothing is cached.
        return GameObject.Find("HUD").GetComponent<HUD>();
    }
    
    void Start()
    {
        gameController = GameController.Instance();

        gameController.OnDayScheduleChanged += OnDayScheduleChanged;
        gameController.OnNpcDied += OnNpcDied;
        ScreenController.Instance().OnEscapePressed += PauseButtonClick;

        StartCoroutine(UpdateFPS());
        StartCoroutine(UpdateScheduleLabel());

        // With false, the selector is hidden without reading player, which stays unset until
        // SignOnPlayersEvents is called.
        SetWeaponSelectorActive(false);
    }

    private void OnNpcDied(NpcController obj)
    {
        TweenColor tc = darkTexture.GetComponent<TweenColor>();
        
        // Starts from the current colour, so a fade already under way continues to opaque black
        // instead of jumping.
        tc.from = tc.value;
        tc.to = new Color(0f, 0f, 0f, 1f);
        tc.ResetToBeginning();
        tc.PlayForward();
    }

    private void OnDayScheduleChanged(GameController.DaySchedule obj)
    {
        // Restarts the countdown kept by UpdateScheduleLabel.
        timeOfSchedule = 0;
    }

    IEnumerator UpdateFPS()
    {
        while (true)
        {
            // The rate comes from a single frame's delta time, sampled every half second and not
            // averaged. Example: a delta of 0.016 shows "fps: 62.50".
            fpsLabel.text = "fps: " + (1f/Time.deltaTime).ToString("0.00");
            yield return new WaitForSeconds(0.5f);
        }
    }

    private float timeOfSchedule;
    IEnumerator UpdateScheduleLabel()
    {
        while (true)
        {

            yield return new WaitForSeconds(1f);
            timeOfSchedule++;
            // Remaining seconds equal the current schedule's duration minus the seconds counted
            // since it began. Example: duration 60 after 45 ticks shows 15. Once the duration has
            // passed, the number is blanked and only the schedule name remains.
            float time = gameController.dayScheduleDurations[(int)gameController.GetShedule()] - timeOfSchedule;
            scheduleLabel.text = I18n.GetString("ui.schedule." + gameController.GetShedule().ToString())
                                 + " " + (time < 0 ? string.Empty : time.ToString());
        }
    }

    public void UpdateNotHiddenBodyCount(int hidden, int total)
    {
        // With no bodies at all, the label is hidden and emptied; otherwise the localized format
        // is filled with hidden and total.
        hiddenBodiesLabel.gameObject.SetActive(total > 0);
        hiddenBodiesLabel.text = total > 0 ? string.Format(I18n.GetString("ui.hud.hiddenbodies"), hidden, total) : string.Empty;

        // Shown when hidden equals total and the target is dead. For example, 3 of 3 shows it and
        // 2 of 3 does not; 0 of 0 also shows it.
        confessNowLabel.gameObject.SetActive(hidden == total && gameController.IsTargetDead);
    }


    void Update()
    {
        // Keyboard E triggers the same action as the on-screen button, while the button is shown.
        if (Input.GetKeyUp(KeyCode.E) && actionButton.active)
        {
            ActionButtonClick();
        }
    }

    public void SignOnPlayersEvents(PlayerController player)
    {
        // Must run before pausing or showing the weapon selector, because EnableHUDForPause and
        // SetWeaponSelectorActive(true) read player.
        this.player = player;
        this.player.OnActionChanged += OnActionChanged;
        this.player.OnWeaponEquiped += OnWeaponEquiped;
    }
    
    public event System.Action OnActionButtonClick;

    public UILabel targetEliminatedLabel;

    private void OnActionChanged(PlayerController.ActionButtonState value)
    {
        // The button is visible for every state except none.
        actionButton.SetActive(value != PlayerController.ActionButtonState.none);

        // Cleared first, so only the target, dialog and deadTarget states show a name. This
        // overwrites whatever SetupTargetNpc put there.
        targetNameLabel.text = string.Empty;

        switch (value)
        {
            case PlayerController.ActionButtonState.none:
                break;
            case PlayerController.ActionButtonState.weapon:
                actionButtonIcon.spriteName = "dragicon";
                break;
            case PlayerController.ActionButtonState.target:
                actionButtonIcon.spriteName = "takearms1";
                targetNameLabel.text = player.target.GetComponent<NpcController>().npcMeta.name;
                break;
            case PlayerController.ActionButtonState.dialog:
                actionButtonIcon.spriteName = "dialog";
                targetNameLabel.text = player.target.GetComponent<NpcController>().npcMeta.name;
                break;
            case PlayerController.ActionButtonState.deadTarget:
                actionButtonIcon.spriteName = "dragicon";
                targetNameLabel.text = player.target.GetComponent<NpcController>().npcMeta.name;
                break;
            case PlayerController.ActionButtonState.stopDrag:
                actionButtonIcon.spriteName = "dontdrag";
                break;
            case PlayerController.ActionButtonState.senpai:
                actionButtonIcon.spriteName = "love";
                break;
            case PlayerController.ActionButtonState.grave:
                actionButtonIcon.spriteName = "dig";
                break;
            case PlayerController.ActionButtonState.changingCloth:
                actionButtonIcon.spriteName = "change";
                break;
            case PlayerController.ActionButtonState.playersDesk:
                actionButtonIcon.spriteName = "chair";
                break;
            default:
                break;
        }

        // Resizes the icon to the native atlas size of the newly chosen sprite.
        actionButtonIcon.SetDimensions(
            actionButtonIcon.GetAtlasSprite().width,
            actionButtonIcon.GetAtlasSprite().height);
    }

    public event System.Action<bool> OnSwitchWeapon;

    private void OnWeaponEquiped(Weapon.WeaponType value)
    {
        weaponComponentSprite.enabled = true;
        // The sprite name comes from I18n under "ui.weapon." plus the weapon type. If that key is
        // missing, GetString returns the key itself as the sprite name.
        weaponComponentSprite.spriteName = I18n.GetString("ui.weapon." + value);
        weaponComponentSprite.SetDimensions(
            weaponComponentSprite.GetAtlasSprite().width,
            weaponComponentSprite.GetAtlasSprite().height);
        SetWeaponSelectorActive(true);
    }

    public void ActionButtonClick()
    {
        if(OnActionButtonClick != null)
        {
            OnActionButtonClick();
        }
    }

    public void OnDialog()
    {
        dialogsLabel.text = I18n.GetString("ui.hud.dialog");
        TweenAlpha tween = dialogsLabel.GetComponent<TweenAlpha>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void PauseButtonClick()
    {
        // Does nothing while the pause button is hidden. Because EnableHUDForPause(false) hides
        // it, a second Escape during the pause is ignored.
        if (!pauseButton.active)
        {
            return;
        }

        GameController.Instance().PauseGame(true);
        // The callback restores the HUD when the pause screen closes; the HUD is hidden right
        // after the screen is requested.
        ScreenController.Instance().ShowPauseScreen(true, true, () =>
        {
            EnableHUDForPause(true);
        }
        );

        EnableHUDForPause(false);

    }

    public void EnableHUDForPause(bool value)
    {
        if(value)
        { 
            // Instead of showing the action button directly, this lets the player's
            // CheckActionButtonState decide whether it comes back.
            player.CheckActionButtonState();
        }
        else
        {
            actionButton.SetActive(false);
        }

        SetWeaponSelectorActive(value);

        // These labels are faded by alpha rather than deactivated. This keeps the active state
        // that UpdateNotHiddenBodyCount and TargetDead set on some of them.
        targetEliminatedLabel.alpha = value ? 1 : 0;
        scheduleLabel.alpha = value ? 1 : 0;
        hiddenBodiesLabel.alpha = value ? 1 : 0;
        confessNowLabel.alpha = value ? 1 : 0;
        fpsLabel.gameObject.SetActive(value);
        versionLabel.gameObject.SetActive(value);
        pauseButton.SetActive(value);
        joystick.transform.parent.gameObject.SetActive(value);
    }

    private void SetWeaponSelectorActive(bool value)
    {
        // Shown only when requested and the player has a weapon in the inventory.
        value = value ? player.HasWeaponInInventory() : false;
        weaponComponentSprite.transform.parent.gameObject.SetActive(value);
    }

    private void SwitchWeaponNext()
    {
        // true means next weapon, false means previous weapon.
        if(OnSwitchWeapon != null)
        {
            OnSwitchWeapon(true);
        }
    }

    private void SwitchWeaponPrev()
    {
        if (OnSwitchWeapon != null)
        {
            OnSwitchWeapon(false);
        }
    }

    public void UpdateCombatLog( string text )
    {
    }

    public void AddSpeechBubble( string text, GameObject target, Color color )
    {
        float hideAfterSeconds = 5f;
        // Loads the SpeechBubble prefab from Resources on each call, parents it under the HUD and
        // destroys it after five seconds whatever happens.
        GameObject go = Instantiate( Resources.Load( "Screens/SpeechBubble" ) as GameObject ) as GameObject;
        go.transform.parent = transform;

        go.GetComponent<SpeechBubble>().Init( text, target, color );
        Destroy(go, hideAfterSeconds);
    }
    Coroutine hideChat;
    IEnumerator HideChat()
    {
        // Waits four seconds, then replays the chat log fade from its start.
        yield return new WaitForSeconds(4f);
        TweenAlpha tween = chatLogLabel.GetComponent<TweenAlpha>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void SenpaiNear(bool value)
    {
        TweenAlpha tween = redTexture.GetComponent<TweenAlpha>();

        if(value)
        {
            // On true, the red overlay's alpha pulses between 0 and 1 until the method is called
            // with false.
            tween.from = 0f;
            tween.to = 1f;
            tween.style = UITweener.Style.PingPong;
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        else
        {
            // On false, the overlay fades once from its current alpha to 0, so turning it off
            // mid-pulse does not jump.
            tween.from = tween.value;
            tween.to = 0f;
            tween.ResetToBeginning();
            tween.style = UITweener.Style.Once;
            tween.PlayForward();
        }
    }

    public void ShowPinkFade()
    {
        TweenAlpha tween = fadePinkTexture.GetComponent<TweenAlpha>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void SetupTargetNpc(string name, string info)
    {
        // The portrait is chosen by level index; for example, level 2 loads Portraits/portrait-2.
        portraitTexture.mainTexture = Resources.Load(string.Format("Portraits/portrait-{0}", GameController.levelIndex)) as Texture;
        targetNameLabel.text = name;
        targetInfoLabel.text = info;
    }

    public void TargetDead()
    {
        portraitCross.gameObject.SetActive(true);
        targetEliminatedLabel.gameObject.SetActive(true);
    }
}
