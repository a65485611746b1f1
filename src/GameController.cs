using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Runs a level: spawns its NPCs from its LevelMeta, shows its cutscene, keeps the day's time and
/// schedule, counts the dead and the hidden, and ends the level won or lost. Also loads the scenes.
/// Sits on the object tagged GameController.
/// </summary>
public class GameController : MonoBehaviour {
    private const string MAIN_MENU_SCENE = "MainMenu";
    private const string GAME_SCENE = "Game";
    private const string FACEBOOK_URL = "https://www.facebook.com/";
    private const string TWITTER_URL = "https://twitter.com/";
    private const string YOUTUBE_URL = "https://www.youtube.com/";

    public static int levelIndex = 1;

    public enum DaySchedule {
        beforeLessons,
        lessons,
        lunchBreak,
        afterLessons
    }

    /// <summary>
    /// Seconds of each part of the day, in the order of DaySchedule.
    /// </summary>
    public float[] dayScheduleDurations;
    public float timeSinceDayStart;
    public bool isGameInProgress;

    public event Action<DaySchedule> OnDayScheduleChanged;
    public event Action<NpcController> OnNpcDied;

    public int DeadNpcCount { get; private set; }
    public bool IsTargetDead { get; private set; }

    private DaySchedule currentSchedule;
    private bool isDayOver;
    private bool isLevelOver;
    private float timeScaleBeforePause = 1;

    public static GameController Instance() {
        return GameObject.FindWithTag("GameController").GetComponent<GameController>();
    }

    public static void LoadLevel(int index) {
        levelIndex = index;
        ScreenController.Instance().ShowLoadingScreen();
        Application.LoadLevel(GAME_SCENE);
    }

    public static void LoadMainMenu() {
        Time.timeScale = 1;
        Application.LoadLevel(MAIN_MENU_SCENE);
    }

    public static void OpenFacebook() {
        Application.OpenURL(FACEBOOK_URL);
    }

    public static void OpenTwitter() {
        Application.OpenURL(TWITTER_URL);
    }

    public static void OpenYoutube() {
        Application.OpenURL(YOUTUBE_URL);
    }

    void Start() {
        TextAsset file = (TextAsset)Resources.Load(string.Format("Levels/level-{0}", levelIndex), typeof(TextAsset));
        LevelMeta levelMeta = (LevelMeta)new XmlSerializer(typeof(LevelMeta)).Deserialize(new StringReader(file.text));
        foreach (NpcMeta npc in levelMeta.npcs) {
            NpcController.SpawnNpc(npc);
            if (npc.tag == "Target") {
                HUD.Instance().SetupTargetNpc(npc.name, I18n.GetString(string.Format("ui.hud.target_info-{0}", levelIndex)));
            }
        }
        GameObject cutScene = ScreenController.Instance().LoadScreen(string.Format("Screens/CutScene-{0}", levelIndex));
        cutScene.GetComponent<CutSceneScreen>().OnCloseScreen += StartDay;
    }

    private void StartDay() {
        timeSinceDayStart = 0;
        isGameInProgress = true;
        currentSchedule = GetShedule();
        if (OnDayScheduleChanged != null) {
            OnDayScheduleChanged(currentSchedule);
        }
    }

    void Update() {
        if (!isGameInProgress || isDayOver) {
            return;
        }
        timeSinceDayStart += Time.deltaTime;
        if (GetShedule() != currentSchedule) {
            currentSchedule = GetShedule();
            if (OnDayScheduleChanged != null) {
                OnDayScheduleChanged(currentSchedule);
            }
        }
        float dayLength = 0;
        foreach (float duration in dayScheduleDurations) {
            dayLength += duration;
        }
        // When the last part is over, every living NPC leaves the school.
        if (timeSinceDayStart >= dayLength) {
            isDayOver = true;
            foreach (string tag in new[] { "NPC", "Target", "Senpai", "Teacher" }) {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag)) {
                    NpcController npc = go.GetComponent<NpcController>();
                    if (npc.IsAlive) {
                        npc.GoHome();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The part of the day by the time since its start; after the day the last part stays.
    /// </summary>
    public DaySchedule GetShedule() {
        float time = timeSinceDayStart;
        for (int i = 0; i < dayScheduleDurations.Length - 1; i++) {
            if (time < dayScheduleDurations[i]) {
                return (DaySchedule)i;
            }
            time -= dayScheduleDurations[i];
        }
        return (DaySchedule)(dayScheduleDurations.Length - 1);
    }

    /// <summary>
    /// Resuming gives back the time scale from before the pause, as the desk's triple speed.
    /// </summary>
    public void PauseGame(bool value) {
        if (value) {
            timeScaleBeforePause = Time.timeScale;
        }
        Time.timeScale = value ? 0 : timeScaleBeforePause;
    }

    public void NotifyNpcDied(NpcController npc) {
        DeadNpcCount++;
        if (npc.tag == "Target") {
            IsTargetDead = true;
            HUD.Instance().TargetDead();
        }
        if (OnNpcDied != null) {
            OnNpcDied(npc);
        }
        UpdateNotHiddenBodyCount();
    }

    /// <summary>
    /// Bodies lying in the holes of dug graves.
    /// </summary>
    public int HiddenBodies {
        get {
            int hidden = 0;
            foreach (GameObject grave in GameObject.FindGameObjectsWithTag("Grave")) {
                GraveCollisionDetector hole = grave.GetComponentInChildren<GraveCollisionDetector>();
                if (hole != null) {
                    hidden += hole.BodyCount;
                }
            }
            return hidden;
        }
    }

    public void UpdateNotHiddenBodyCount() {
        HUD.Instance().UpdateNotHiddenBodyCount(HiddenBodies, DeadNpcCount);
    }

    public void ConfessSuccess(int experience) {
        if (!isLevelOver) {
            Account.Experience += experience;
        }
        EndLevel("ui.dialog.level_won");
    }

    public void SenpaiScared() {
        EndLevel("ui.dialog.level_lost");
    }

    public void CaughtByTeacher() {
        EndLevel("ui.dialog.level_lost");
    }

    /// <summary>
    /// A level ends once; a later end does nothing.
    /// </summary>
    private void EndLevel(string textKey) {
        if (isLevelOver) {
            return;
        }
        isLevelOver = true;
        isGameInProgress = false;
        ScreenController.Instance().ShowDialogScreen(true, I18n.GetString(textKey), I18n.GetString("ui.dialog.main_menu"), string.Empty, LoadMainMenu, null, DialogScreen.WindowButtonNumber.one);
    }
}
