// The host's part: starts the game on the main menu and plays the device, a line of standard input
// each: tap NAME, key KEYCODE, stick DX DY, drag DX DY, goto NAME, wait SECONDS, pause, resume, show.
using System;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Device
    {
        public const float FrameTime = 0.02f;
        const float WalkSpeed = 4;
        static GameObject pressedStick;

        public static void Start()
        {
            Scenes.Register();
            Engine.LoadScene("MainMenu");
            Engine.Step(FrameTime);
        }

        /// <summary>Does what the line says, then lets a frame pass (wait: its seconds; show: none).</summary>
        public static void Execute(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            GameObject named = words[0] == "tap" || words[0] == "goto" ? Find(words[1]) : null;
            if (named == null && (words[0] == "tap" || words[0] == "goto")) {
                Console.Error.WriteLine("nothing named " + words[1]);
                return;
            }
            switch (words[0]) {
                case "tap": UICamera.Click(named); break;
                case "key": Input.ReportKeyUp((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
                case "stick": Stick(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture))); break;
                case "drag": UICamera.Drag(Find("TouchCamera"), new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture))); break;
                case "goto": Goto(named); break;
                case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime); return;
                case "pause": Engine.ApplicationPause(true); break;
                case "resume": Engine.ApplicationPause(false); break;
                case "show": Show(); return;
                default:
                    Console.Error.WriteLine("unknown: " + line);
                    return;
            }
            Engine.Step(FrameTime);
        }

        /// <summary>The active object of that name, else one whose name ends with it.</summary>
        static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go != null) return go;
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
                if (t.name.EndsWith(name)) return t.gameObject;
            return null;
        }

        /// <summary>A touch held on the joystick, moved by the given part of the stick's reach.</summary>
        static void Stick(Vector2 direction)
        {
            GameObject stick = HUD.Instance().joystick.gameObject;
            Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            if (direction == Vector2.zero) {
                if (pressedStick == stick) UICamera.Press(stick, UICamera.currentTouch.pos, false);
                pressedStick = null;
                return;
            }
            if (pressedStick != stick) UICamera.Press(stick, center, true);
            pressedStick = stick;
            UICamera.Drag(stick, center + direction * (Screen.height / 7f) - UICamera.currentTouch.pos);
        }

        /// <summary>The player walks straight to within a step of the object, facing it (the clips' root motion).</summary>
        static void Goto(GameObject target)
        {
            Transform player = GameObject.FindWithTag("Player").transform;
            while (target != null && !Engine.quit) {
                Vector3 way = target.transform.position - player.position;
                way.y = 0;
                player.rotation = Quaternion.LookRotation(way);
                if (way.magnitude <= 1.01f) return;
                player.position += way.normalized * Math.Min(WalkSpeed * FrameTime, way.magnitude - 1);
                Engine.Step(FrameTime);
            }
        }

        /// <summary>Prints the screen: labels, sprites, buttons and where each character is.</summary>
        static void Show()
        {
            foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
                if (label.text != string.Empty && label.alpha > 0) Console.WriteLine("label {0}: {1}", label.name, label.text);
            foreach (UISprite sprite in Object.FindObjectsOfType<UISprite>())
                if (sprite.GetComponent<UIButton>() != null) Console.WriteLine("button {0}{1}", sprite.name, sprite.GetComponent<UIButton>().enabled ? "" : " (off)");
                else if (sprite.enabled && sprite.spriteName != null) Console.WriteLine("sprite {0}: {1}", sprite.name, sprite.spriteName);
            foreach (PlayerController player in Object.FindObjectsOfType<PlayerController>())
                Console.WriteLine("{0} at {1}", player.name, player.transform.position);
            foreach (NpcController npc in Object.FindObjectsOfType<NpcController>())
                Console.WriteLine("{0} at {1} {2}", npc.name, npc.transform.position, npc.IsAlive ? "alive" : "dead");
        }
    }

    static class Program
    {
        static void Main()
        {
            Device.Start();
            string line;
            while (!Engine.quit && (line = Console.ReadLine()) != null) {
                Console.WriteLine("> " + line);
                Device.Execute(line);
            }
        }
    }
}
