/*
 * Checks the main screen and the app around it. It covers the New Game panel and level load, the
 * exit dialog driven by Escape and its buttons, and the social and ad buttons through their
 * printed output. It also checks the start and end of the analytics session, which needs a
 * separate process of the example app so that pause and resume can be sent on its standard input.
 * Dialog finds the dialog that is on screen, so a test can check whether one is shown.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>The dialog on screen, or null.</summary>
        internal static DialogScreen Dialog { get { return Array.Find(Object.FindObjectsOfType<DialogScreen>(), d => true); } }

        [Fact]
        public void NewGame_OpensThePanelAndLoadsTheChapter()
        {
            MainScreen main = Find<MainScreen>("MainScreen");
            // levelIndex is set to 0 first, so the later check shows that clicking "1" sets it to
            // 1.
            GameController.levelIndex = 0;
            Do("tap NewGame");
            // NewGame toggles both the panel and the button's pressed sprite.
            Assert.True(main.newGamePanel.activeSelf);
            Assert.Equal("button_pressed", main.newGameButton.normalSprite);
            Do("tap NewGame");
            Assert.False(main.newGamePanel.activeSelf);
            Assert.Equal("button", main.newGameButton.normalSprite);
            Do("tap NewGame");
            UICamera.Click(GameObject.Find("1"));
            // The loading screen appears at once, and the main screen is gone 0.1 seconds later.
            Assert.NotNull(GameObject.Find("LoadingScreen(Clone)"));
            Do("wait 0.1");
            Assert.Null(GameObject.Find("MainScreen"));
            Assert.Equal(1, GameController.levelIndex);
            Assert.NotNull(Find<HUD>("HUD"));
            Assert.NotNull(GameObject.Find("CutScene-1(Clone)"));
        }

        [Fact]
        public void Exit_EscapeOrExitOpensTheDialog_YesQuits_NoOrEscapeCloses()
        {
            // Escape closes the open New Game panel and opens the exit dialog.
            Do("tap NewGame", "key Escape");
            Assert.False(Find<MainScreen>("MainScreen").newGamePanel.activeSelf);
            Assert.Equal("Exit the game?", Dialog.textLabel.text);
            Assert.Equal("Yes", Dialog.button1Label.text);
            Assert.Equal("No", Dialog.button2Label.text);
            Do("tap Button2");
            Assert.Null(Dialog);
            // Exit opens the dialog and Escape closes it again.
            Do("tap Exit", "key Escape");
            Assert.Null(Dialog);
            // A dialog hidden without being destroyed does not take the Escape.
            ScreenController.Instance().ShowDialogScreen(false);
            Do("key Escape");
            Assert.Equal("Exit the game?", Dialog.textLabel.text);
            Do("tap Button2", "tap Exit");
            Assert.NotNull(Dialog);
            // Closing with No and opening again never quits; only Button1 (Yes) sets Engine.quit.
            Assert.False(Engine.quit);
            Do("tap Button1");
            Assert.True(Engine.quit);
        }

        [Fact]
        public void SocialAndAds_OpenTheAddressesAndShowTheRewardedZone_NothingWhenAdsAreOff()
        {
            Do("wait 1.1");
            string printed = Printed("tap Facebook", "tap Twitter", "tap Youtube", "tap Ads");
            // Carriage returns are removed so that the check does not depend on the platform's
            // line endings.
            Assert.Equal("OpenURL https://www.facebook.com/\nOpenURL https://twitter.com/\nOpenURL https://www.youtube.com/\nAds: show rewardedVideoZone\n",
                printed.Replace("\r", ""));
            Find<AdsController>("GameController").canShowAds = false;
            // With ads off, tapping Ads prints nothing.
            Assert.Equal("", Printed("tap Ads"));
        }

        [Fact]
        public void Analytics_SessionStartsWhenTheAppStartsOrResumes_EndsWhenItPauses()
        {
            // Example.dll runs in its own process from the test output folder, with its input and
            // output redirected.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "Example.dll") {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            string output;
            using (Process example = Process.Start(info)) {
                example.StandardInput.Write("wait 0.1\npause\nwait 0.1\nresume\n");
                // Closing input ends the command stream, so the app can finish and output can be
                // read to the end.
                example.StandardInput.Close();
                // Output is read to the end before waiting for exit, so a full output pipe cannot
                // block the child process.
                output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
            }
            // Only session lines and echoed "> " commands are kept, so the order reads: start,
            // pause then end, resume then start.
            string[] lines = Array.FindAll(output.Split('\n'), l => l.StartsWith("Flurry: start session") || l.StartsWith("Flurry: end session") || l.StartsWith("> "));
            Assert.Equal(new[] { "Flurry: start session", "> wait 0.1", "> pause", "Flurry: end session", "> wait 0.1", "> resume", "Flurry: start session" },
                Array.ConvertAll(lines, l => l.TrimEnd('\r')));
        }
    }
}
