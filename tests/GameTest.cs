/*
 * Base for each test class here: every test resets the static time scale and quit flag and starts
 * the game on the main menu through Device. It then feeds text commands with Do and reads the
 * scene back with lookup helpers. Printed and Errors swap the console writer while their lines
 * run, so output and logged exceptions can be asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts the game on the main menu, as the example does, and plays the device.</summary>
    public abstract class GameTest
    {
        static GameTest()
        {
            // Runs once before any test, so saves go to a temporary folder rather than local
            // application data; DataTests moves them again per test.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "school-stealth-tests");
        }

        protected GameTest()
        {
            // A test that paused or quit leaves these static values set; clearing them before
            // Device.Start keeps the next test from starting frozen or with a quit pending.
            Time.timeScale = 1;
            Engine.quit = false;
            Device.Start();
        }

        protected static void Do(params string[] lines)
        {
            foreach (string line in lines) Device.Execute(line);
        }

        /// <summary>From the main menu into chapter 1, its cutscene skipped and gone.</summary>
        protected static void StartChapter()
        {
            Do("tap NewGame", "tap 1", "wait 0.1", "tap Skip", "wait 1.1");
        }

        /// <summary>What the lines print while they run.</summary>
        protected static string Printed(params string[] lines) { return Captured(false, lines); }

        /// <summary>What the lines log as errors: the engine logs a script's exception and goes on.</summary>
        protected static string Errors(params string[] lines) { return Captured(true, lines); }

        static string Captured(bool errors, string[] lines)
        {
            TextWriter console = errors ? Console.Error : Console.Out;
            StringWriter captured = new StringWriter();
            // The finally restores the original writer even when a line throws, so later output is
            // not swallowed by the capture.
            if (errors) Console.SetError(captured); else Console.SetOut(captured);
            try { Do(lines); }
            finally { if (errors) Console.SetError(console); else Console.SetOut(console); }
            return captured.ToString();
        }

        protected static T Find<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        protected static string Text(string labelName)
        {
            UILabel label = Find<UILabel>(labelName);
            return label == null ? null : label.text;
        }

        protected static PlayerController Player { get { return Find<PlayerController>("Player"); } }

        protected static HashIDs Hash { get { return HashIDs.Instance(); } }

        protected static GameController Game { get { return GameController.Instance(); } }

        protected static NpcController Npc(string name)
        {
            // Matches on the end of the name, so a short name finds a longer one ending with it.
            // The first match in FindObjectsOfType order wins, and null comes back when none
            // matches.
            return Array.Find(Object.FindObjectsOfType<NpcController>(), n => n.name.EndsWith(name));
        }

        /// <summary>The action button's icon, or null while the button is hidden.</summary>
        protected static string Icon()
        {
            UISprite icon = Find<UISprite>("ActionIcon");
            return icon == null ? null : icon.spriteName;
        }

        protected static List<UILabel> Bubbles()
        {
            var lines = new List<UILabel>();
            Transform hud = HUD.Instance().transform;
            // Only HUD children named exactly SpeechBubble(Clone) count, and each yields its Line
            // child's label.
            for (int i = 0; i < hud.childCount; i++)
                if (hud.GetChild(i).name == "SpeechBubble(Clone)") lines.Add(hud.GetChild(i).Find("Line").GetComponent<UILabel>());
            return lines;
        }

        /// <summary>
        /// Compares the hash of layer 0's current state on the NPC's events-detector animator with
        /// the hash of the given state name.
        /// </summary>
        protected static bool In(NpcController npc, string state) =>
            npc.GetAiEventsDetector().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(state);

        protected static NpcController Body(string name, float x, float z)
        {
            NpcController npc = Npc(name);
            npc.Die(0);
            npc.transform.position = new Vector3(x, 0, z);
            return npc;
        }

        /// <summary>
        /// Looked up on each read, so it follows whatever language is loaded.
        /// </summary>
        protected static string Lost => I18n.GetString("ui.dialog.level_lost");

    }
}
