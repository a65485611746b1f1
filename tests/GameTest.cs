using System;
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
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "school-stealth-tests");
        }

        protected GameTest()
        {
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
        protected static string Printed(params string[] lines)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try { Do(lines); }
            finally { Console.SetOut(console); }
            return printed.ToString();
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
            return Array.Find(Object.FindObjectsOfType<NpcController>(), n => n.name.EndsWith(name));
        }
    }
}
