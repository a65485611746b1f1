/*
 * Plays chapter 1 through the device. It checks the NPCs and target card at level start, the
 * cutscene frames and Skip, and the day schedule with its countdown. It also checks pause by
 * button or Escape, the recording buttons whose service calls are printed, and the one-button
 * dialog after a win or a loss.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class LevelTests : GameTest
    {
        static bool Shown(string name) { return GameObject.Find(name) != null; }

        [Fact]
        public void LevelStart_SpawnsTheNpcsShowsTheTargetAndStepsTheCutscene()
        {
            Do("tap NewGame", "tap 1", "wait 0.1");
            // The four NPCs are tagged by role: Aiko as the target, Taro as Senpai, and the other
            // two as plain NPCs.
            Assert.Equal(new[] { "Target", "Senpai", "NPC", "NPC" }, Array.ConvertAll(new[] { "Aiko", "Taro", "Yuki", "Kenji" }, n => Npc(n).tag));
            Assert.Equal("portrait-1", Find<UITexture>("Portrait").mainTexture.name);
            Assert.Equal("Class 2-B. Always near Senpai.", Text("TargetInfoLabel"));
            Assert.True(Shown("Frame1") && !Shown("Frame2"));
            Assert.Equal("Senpai smiled at her today. Not at me.", Text("Text"));
            Do("tap Next");
            Assert.True(Shown("Frame2") && !Shown("Frame3"));
            Assert.Equal("She has to disappear before the day is over.", Text("Text"));
            // After 5 seconds unattended the cutscene reaches Frame3 and the text panel is gone,
            // yet the game does not run until Skip is tapped.
            Do("wait 5");
            Assert.True(Shown("Frame3") && !Shown("TextPanel"));
            Assert.False(Game.isGameInProgress);
            Do("tap Skip");
            Assert.True(Game.isGameInProgress);
            Do("wait 1.1");
            Assert.False(Shown("CutScene-1(Clone)"));
            Assert.Equal("Aiko", Text("TargetNameLabel"));
        }

        [Fact]
        public void DaySchedule_RunsInProgress_ShowsThePartAndCountdown_NpcsGoHomeAtItsEnd()
        {
            Do("tap NewGame", "tap 1", "wait 0.1");
            Assert.Equal(0, Game.timeSinceDayStart);
            Do("tap Skip", "wait 1.1");
            Assert.Equal("Before lessons 29", Text("ScheduleLabel"));
            // Worked number: the clock is set to 30 and one second passes. Lessons end at 90, so
            // the label shows 90 - 31 = 59.
            Game.timeSinceDayStart = 30;
            Do("wait 1");
            Assert.Equal("Lessons 59", Text("ScheduleLabel"));
            Do("goto Taro");
            // With the clock at 179.9, half a second later every NPC is gone, the action button is
            // hidden and the player's Embarrassed flag is off.
            Game.timeSinceDayStart = 179.9f;
            Do("wait 0.5");
            Assert.Empty(Object.FindObjectsOfType<NpcController>());
            Assert.Null(Icon());
            Assert.False(Player.anim.GetBool(Hash.Embarrassed));
        }

        [Fact]
        public void DaySchedule_PartsChangeAtTheirBoundaries_TheCountdownStopsAtZero()
        {
            StartChapter();
            // Each part starts exactly at its boundary: 29.99 is still before lessons, 30 is
            // lessons, 90 lunch break and 120 after lessons. The last part still holds at 1000.
            float[] times = { 29.99f, 30, 89.99f, 90, 119.99f, 120, 1000 };
            Assert.Equal(new[] { "beforeLessons", "lessons", "lessons", "lunchBreak", "lunchBreak", "afterLessons", "afterLessons" },
                Array.ConvertAll(times, t => { Game.timeSinceDayStart = t; return Game.GetShedule().ToString(); }));
            Game.timeSinceDayStart = 120;
            // 64 seconds after 120 the countdown has run out, and the label keeps the part's name
            // and trailing space with no number.
            Do("wait 64");
            Assert.Equal("After lessons ", Text("ScheduleLabel"));
        }

        [Fact]
        public void Pause_ButtonOrEscapeStopsTimeAndHidesTheHud_CloseResumes_RestartGoesToTheMenu()
        {
            StartChapter();
            Do("tap PauseButton");
            // Pausing sets the time scale to 0 and hides the pause button, joystick area and
            // schedule label; the wait that follows leaves the day clock unchanged.
            Assert.Equal(0, Time.timeScale);
            Assert.True(Shown("PauseScreen") && !Shown("PauseButton") && !Shown("JoystickArea"));
            Assert.Equal(0, Find<UILabel>("ScheduleLabel").alpha);
            float day = Game.timeSinceDayStart;
            Do("wait 1");
            Assert.Equal(day, Game.timeSinceDayStart);
            Do("tap Close");
            Assert.Equal(1, Time.timeScale);
            Assert.True(!Shown("PauseScreen") && Shown("PauseButton") && Shown("JoystickArea"));
            Assert.Equal(1, Find<UILabel>("ScheduleLabel").alpha);
            Do("key Escape");
            Assert.True(Shown("PauseScreen") && Time.timeScale == 0);
            Do("key Escape");
            Assert.True(!Shown("PauseScreen") && Time.timeScale == 1);
            Do("tap PauseButton", "tap Restart");
            Assert.Equal(1, Time.timeScale);
            Assert.True(Shown("MainScreen"));
        }

        [Fact]
        public void Pause_RestartWhileRecording_StopsTheRecordingThenGoesToTheMenu()
        {
            StartChapter();
            // Record starts recording and closes the pause screen, so the pause button is tapped
            // again to reach Restart. Restart then prints the stop-recording line and the main
            // menu shows.
            Do("tap PauseButton", "tap Record", "tap PauseButton");
            Assert.Contains("Everyplay: stop recording", Printed("tap Restart", "wait 0.1"));
            Assert.True(Shown("MainScreen"));
        }

        [Fact]
        public void Recording_StartAndStopSwitchTheButton_ThenShareAndEditCallTheService()
        {
            StartChapter();
            PauseScreen pause = ScreenController.Instance().pauseScreen.GetComponent<PauseScreen>();
            Do("tap PauseButton");
            // Carriage returns are dropped so the expected lines match on any platform's newline.
            Assert.Equal("Everyplay: metadata Chapter = 1\nEveryplay: start recording\n", Printed("tap Record").Replace("\r", ""));
            Assert.True(!Shown("PauseScreen") && Time.timeScale == 1);
            Do("tap PauseButton");
            Assert.Equal("Stop", pause.startRecordingButton.GetComponentInChildren<UILabel>().text);
            Assert.True(pause.stopRecordingButtonIcon.enabled && !pause.startRecordingButtonIcon.enabled);
            // While recording, the button reads Stop with its stop icon, and share and edit are
            // disabled.
            Assert.False(pause.shareVideoButton.GetComponent<UIButton>().enabled || pause.editVideoButton.GetComponent<UIButton>().enabled);
            Assert.Equal("Everyplay: stop recording\n", Printed("tap Record").Replace("\r", ""));
            Assert.Equal("Record", pause.startRecordingButton.GetComponentInChildren<UILabel>().text);
            Assert.True(pause.startRecordingButtonIcon.enabled && !pause.stopRecordingButtonIcon.enabled);
            Assert.Equal(1f, pause.shareVideoButton.GetComponent<UISprite>().alpha);
            Assert.Equal("Everyplay: show\nEveryplay: play last recording\nEveryplay: share\n",
                Printed("tap OpenEveryplay", "tap Edit", "tap Share").Replace("\r", ""));
        }

        [Fact]
        public void LevelEnd_WonOrLost_AOneButtonDialogSaysSoAndReturnsToTheMenu()
        {
            // Seeds the random generator so random draws repeat from run to run.
            UnityEngine.Random.InitState(1);
            StartChapter();
            // The win goes through Shovel, Grave, Knife, Aiko, Grave again and finally Taro,
            // pressing E at each with waits between.
            Do("goto Shovel", "key E", "wait 1", "goto Grave", "key E", "wait 5", "goto Knife", "key E", "wait 1",
                "goto Aiko", "key E", "wait 3", "key E", "wait 1", "goto Grave", "wait 1", "key E", "goto Taro", "key E", "wait 2");
            DialogScreen dialog = MenuTests.Dialog;
            Assert.Equal("Senpai is yours. Chapter complete!", dialog.textLabel.text);
            Assert.Equal("Main menu", dialog.button1Label.text);
            Assert.False(Shown("Button2"));
            // A lone button is centred: its parent sits at local x 0 and Button2 is not shown.
            Assert.Equal(0, dialog.button1Label.transform.parent.localPosition.x);
            Do("tap Button1", "wait 0.1");
            Assert.True(Shown("MainScreen"));
            StartChapter();
            // Taking the knife and pressing E at Kenji, a plain NPC, ends in the failed dialog
            // within 3 seconds.
            Do("goto Knife", "key E", "wait 1", "goto Kenji", "key E", "wait 3");
            Assert.Equal("It's over. Chapter failed.", MenuTests.Dialog.textLabel.text);
            Do("tap Button1", "wait 0.1");
            Assert.True(Shown("MainScreen"));
        }
    }
}
