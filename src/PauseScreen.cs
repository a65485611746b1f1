/*
 * Runs a pause menu that controls Everyplay gameplay recording, along with resume, restart, ads
 * and social links. Start subscribes to Everyplay's recording events and OnDestroy unsubscribes
 * from them. The handlers switch the record button between start and stop, dim the share and edit
 * buttons while recording, and resume play once recording begins. isRecordStarted is static, so it
 * carries over to later instances of the screen. A restart during a recording waits for
 * RecordingStopped before the main menu loads.
 */
using UnityEngine;
using System;

public class PauseScreen : MonoBehaviour
{
    public GameObject shareVideoButton;
    public GameObject editVideoButton;
    public GameObject openEveryplayButton;

    public GameObject startRecordingButton;
    public UISprite startRecordingButtonIcon;
    public UISprite stopRecordingButtonIcon;
   
    public bool canBeClosed = true;

    private static bool isRecordStarted = false;
    /// <summary>
    /// OnRestart sets this when a recording must stop first, and RecordingStopped reads it to load
    /// the main menu.
    /// </summary>
    private bool isOnRestart = false;

    public event Action OnCloseCallback;

    private void Start()
    {       
        if (!isRecordStarted)
        {
            SetButtonActive(shareVideoButton, false);
            SetButtonActive(editVideoButton, false);
        }

       // ReadyForRecording turns this button on or off as the service reports.
       if (!Everyplay.IsRecordingSupported())
           SetButtonActive(startRecordingButton, false);

        Everyplay.RecordingStarted += RecordingStarted;
        Everyplay.RecordingStopped += RecordingStopped;
        Everyplay.ReadyForRecording += ReadyForRecording;
    }

    private void OnDestroy()
    {
        Everyplay.RecordingStarted -= RecordingStarted;
        Everyplay.RecordingStopped -= RecordingStopped;
        Everyplay.ReadyForRecording -= ReadyForRecording;
    }

    private void OnDisable()
    {
        // Runs on every disable, then clears the list, so each subscriber is called once.
        if (OnCloseCallback != null)
            OnCloseCallback();

        OnCloseCallback = null;
    }

    /// <summary>
    /// When isStart is true, the button shows the start label and icon and clicks go to
    /// StartRecording; when false, it does the reverse. Clearing onClick first leaves only one
    /// handler. The handler is bound by method name, so renaming either method breaks the click.
    /// </summary>
    private void SwitchStartStopButton(bool isStart)
    {
        startRecordingButton.GetComponentInChildren<UILabel>().text = 
            I18n.GetString(isStart ? "ui.pausescreen.start_record" : "ui.pausescreen.stop_record");
        startRecordingButton.GetComponent<UIButton>().onClick.Clear();
        startRecordingButton.GetComponent<UIButton>().onClick.Add(
            new EventDelegate(this, isStart ? "StartRecording" : "StopRecording"));

        startRecordingButtonIcon.enabled = isStart;
        stopRecordingButtonIcon.enabled = !isStart;
    }

    private void RecordingStarted()
    {
        isRecordStarted = true;
        SwitchStartStopButton(false);

        SetButtonActive(shareVideoButton, false);
        SetButtonActive(editVideoButton, false);

        // Resumes the game as soon as recording begins, unless canBeClosed is false.
        OnClose();
    }

    private void RecordingStopped()
    {
        SwitchStartStopButton(true);

        SetButtonActive(shareVideoButton, true);
        SetButtonActive(editVideoButton, true);
        
        if (isOnRestart)
            GameController.LoadMainMenu();
    }

    /// <summary>
    /// Disabled buttons stay visible at half alpha. The object must have both a UIButton and a
    /// UISprite.
    /// </summary>
    private void SetButtonActive(GameObject button, bool value)
    {
        button.GetComponent<UIButton>().enabled = value;
        button.GetComponent<UISprite>().alpha = value ? 1f : 0.5f;
    }    

    private void ReadyForRecording(bool enabled)
    {
        SetButtonActive(startRecordingButton, enabled);
    }

    public void StartRecording()
    {
        // Tags the recording with the current level index.
        Everyplay.SetMetadata("Chapter", GameController.levelIndex);
        Everyplay.StartRecording();
    }

    public void StopRecording()
    {
        Everyplay.StopRecording();
    }

    public void OpenEveryplay()
    {
        Everyplay.Show();
    }

    public void EditVideo()
    {
        Everyplay.PlayLastRecording();
    }

    public void ShareVideo()
    {
        Everyplay.ShowSharingModal();
    }

    public void OnClose()
    {
        if (canBeClosed) 
        {
            GameController.Instance().PauseGame(false);
            ScreenController.Instance().ShowPauseScreen(false, true, null);
        }
    }

    public void OnRestart()
    {
        // Unpauses in both branches before the main menu is loaded or the stop is awaited.
        GameController.Instance().PauseGame(false);

        if (Everyplay.IsRecording())
        {
            StopRecording();
            isOnRestart = true;
        }
        else 
        {
            GameController.LoadMainMenu();
        }
    }

    public void OnAds()
    {
        AdsController.Instance().ShowAds();
    }
    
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
}
