// The host's part: the prefabs the code loads from Resources, each made in code as the engine would
// load the asset.
using System;
using UnityEngine;

namespace Example
{
    static class Prefabs
    {
        /// <summary>
        /// This is the body animator shared by the player and every NPC, with one Idle state run by
        /// IdleIndex.
        /// </summary>
        public static readonly RuntimeAnimatorController BodyStates = new RuntimeAnimatorController()
            .AddState("Idle", typeof(IdleIndex));

        /// <summary>
        /// Students and the teacher share one layout of states and differ only in the corpse and
        /// murder behaviour types.
        /// </summary>
        public static readonly RuntimeAnimatorController StudentStates = AiStates(typeof(CorpseState), typeof(MurderState));
        public static readonly RuntimeAnimatorController TeacherStates = AiStates(typeof(CorpseTeacherState), typeof(MurderTeacherState));

        /// <summary>An NPC's AI: normal, then the corpse or the murder reaction, each state named by its behaviour.</summary>
        static RuntimeAnimatorController AiStates(Type corpse, Type murder)
        {
            // Each reaction state is named after its behaviour type's Name, so the transitions
            // below use the same strings as the AddState calls. Dead has no behaviour, and its
            // OnDied transition passes null as the source. From NormalState the AI can take either
            // reaction, and from the corpse state it can still move on to murder. No transition
            // here leads back to NormalState.
            return new RuntimeAnimatorController()
                .AddState("NormalState", typeof(NormalState))
                .AddState(corpse.Name, corpse)
                .AddState(murder.Name, murder)
                .AddState("Dead")
                .AddTransition(null, "Dead", "OnDied")
                .AddTransition("NormalState", corpse.Name, "OnCorpse")
                .AddTransition("NormalState", murder.Name, "OnMurder")
                .AddTransition(corpse.Name, murder.Name, "OnMurder");
        }

        /// <summary>
        /// Each prefab is registered as a factory, not as a built object. The loop registers one
        /// weapon prefab for every WeaponType value except empty, under the path
        /// Weapon.WeaponResourcePath gives; Scenes.PlaceWeapon later loads from that same path.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterPrefab("Screens/DialogScreen", DialogScreen);
            Engine.RegisterPrefab("Screens/LoadingScreen", () => Make.Sprite(null, "LoadingScreen", "loading").gameObject);
            Engine.RegisterPrefab("Screens/SpeechBubble", SpeechBubble);
            Engine.RegisterPrefab("Screens/CutScene-1", CutScene);
            Engine.RegisterPrefab("NPC-Default", Npc);
            Engine.RegisterPrefab("Effect-blood5", () => Blood("Effect-blood5"));
            Engine.RegisterPrefab("Effect-blood16", () => Blood("Effect-blood16"));
            foreach (Weapon.WeaponType type in Enum.GetValues(typeof(Weapon.WeaponType)))
                if (type != Weapon.WeaponType.empty) Register(type);
        }

        static void Register(Weapon.WeaponType type)
        {
            // The weapon is a root object tagged Weapon, named after its type, with a 0.6 × 0.6 ×
            // 0.6 trigger sitting on its origin.
            Engine.RegisterPrefab(Weapon.WeaponResourcePath(type), () => {
                GameObject go = Make.Obj(type.ToString(), tag: "Weapon");
                go.AddComponent<Weapon>().weaponType = type;
                Make.Trigger(go, 0.6f, 0.6f);
                return go;
            });
        }

        static GameObject DialogScreen()
        {
            GameObject go = new GameObject("DialogScreen");
            DialogScreen dialog = go.AddComponent<DialogScreen>();
            dialog.textLabel = Make.Label(go, "Text");
            // Each label is made as a child of its button, so the label's transform.parent is the
            // button itself.
            dialog.button1Label = Make.Label(Make.Button(go, "Button1", dialog, "Button1Clicked").gameObject, "Label");
            dialog.button2Label = Make.Label(Make.Button(go, "Button2", dialog, "Button2Clicked").gameObject, "Label");
            // Moving the labels' parents places the two buttons 100 units either side of the
            // centre and 50 below it.
            dialog.button1Label.transform.parent.localPosition = new Vector3(-100, -50, 0);
            dialog.button2Label.transform.parent.localPosition = new Vector3(100, -50, 0);
            return go;
        }

        static GameObject SpeechBubble()
        {
            GameObject go = new GameObject("SpeechBubble");
            go.AddComponent<SpeechBubble>().label = Make.Label(go, "Line");
            return go;
        }

        /// <summary>Chapter 1's cutscene: three frames, each moving on by itself after five seconds.</summary>
        static GameObject CutScene()
        {
            GameObject go = new GameObject("CutScene");
            go.AddComponent<UIPanel>();
            // Once played, the whole cutscene fades from alpha 1 to 0 over one second.
            Make.Fade(go, 1, 0, 1);
            CutSceneScreen screen = go.AddComponent<CutSceneScreen>();
            screen.stepFrames = new GameObject[3];
            for (int i = 0; i < 3; i++) {
                GameObject frame = Make.Add<UITexture>(go, "Frame" + (i + 1), false).gameObject;
                Make.Fade(frame, 1, 0, 0.5f);
                // Each frame's timer calls OnNextStep on the screen after 5 seconds, the same
                // method the Next button calls.
                CallbackTimer timer = frame.AddComponent<CallbackTimer>();
                timer.delay = 5;
                timer.onFinished = screen;
                timer.methodName = "OnNextStep";
                screen.stepFrames[i] = frame;
            }
            screen.textPanel = Make.Add<UIPanel>(go, "TextPanel");
            screen.textLabel = Make.Label(screen.textPanel.gameObject, "Text");
            Make.Button(go, "Next", screen, "OnNextStep");
            Make.Button(go, "Skip", screen, "OnSkip");
            return go;
        }

        /// <summary>
        /// A blood effect is an empty object with AutoDestroy, and is registered under both effect
        /// names.
        /// </summary>
        static GameObject Blood(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<AutoDestroy>();
            return go;
        }

        /// <summary>A student: body, AI child with its sight box and states, limbs, wear and hand items.</summary>
        static GameObject Npc()
        {
            GameObject go = new GameObject("NPC-Default");
            NpcController npc = go.AddComponent<NpcController>();
            NpcPrefabReferences parts = go.AddComponent<NpcPrefabReferences>();
            npc.npcPrefabReferences = parts;
            npc.navMeshAgent = go.AddComponent<NavMeshAgent>();
            // The NPC moves at speed 2 and stops 0.3 short of its destination.
            npc.navMeshAgent.speed = 2;
            npc.navMeshAgent.stoppingDistance = 0.3f;
            go.AddComponent<Animator>().runtimeAnimatorController = BodyStates;
            go.AddComponent<Rigidbody>();
            // The capsule is 1.8 tall and centred at 0.9, so its base rests on the object's
            // origin.
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = 0.3f;
            capsule.height = 1.8f;
            capsule.center = new Vector3(0, 0.9f, 0);
            go.AddComponent<DoneEnemyAnimation>();
            NpcChatResponseList lines = go.AddComponent<NpcChatResponseList>();
            // Each list is filled with count localized lines; see Lines.
            lines.responses = Lines("talk.chat", 3);
            lines.terrifiedResponses = Lines("talk.terrified", 2);
            lines.terrifiedResponsesSenpai = Lines("talk.terrified_senpai", 2);
            lines.strangeResponses = Lines("talk.strange", 2);

            // The AI child has its own Animator running the student states, apart from the body's
            // Idle animator. Its 10 × 2 × 10 trigger, centred 1 up, is its sight box.
            GameObject ai = Make.Obj("AI", go);
            ai.AddComponent<AiEventsDetector>();
            ai.AddComponent<Animator>().runtimeAnimatorController = StudentStates;
            Make.Trigger(ai, 10, 2);

            GameObject pelvis = Make.Obj("Pelvis", go, 0, 0.9f, 0);
            parts.pelvis = pelvis.transform;
            string[] limbs = { "LeftHand", "RightHand", "LeftFoot", "RightFoot" };
            parts.draggableLimbs = new Transform[limbs.Length];
            for (int i = 0; i < limbs.Length; i++) {
                // Even indices go left (-0.3) and odd ones right (0.3). The first two are hands,
                // 0.1 above the pelvis, and the last two are feet, 0.8 below it. With the pelvis
                // at 0.9, RightFoot (i = 3) lands at local (0.3, -0.8, 0), which is 0.1 above the
                // NPC's origin.
                GameObject limb = Make.Obj(limbs[i], pelvis, i % 2 == 0 ? -0.3f : 0.3f, i < 2 ? 0.1f : -0.8f, 0);
                // The limbs are kinematic, so physics does not move them by itself.
                limb.AddComponent<Rigidbody>().isKinematic = true;
                limb.AddComponent<AnchorPosition>();
                parts.draggableLimbs[i] = limb.transform;
            }
            // There is one switched-off child for each WearTypes name. Enum.GetNames lists the
            // names in the order of their values, so each wear type's object sits at that type's
            // position in the list.
            npc.characterWear = Array.ConvertAll(Enum.GetNames(typeof(NpcController.WearTypes)), n => Make.Obj(n, go, active: false));
            // The three hand items are made switched off, in the order Drink, Phone, Book.
            parts.handItems = new[] { Make.Obj("Drink", go, active: false), Make.Obj("Phone", go, active: false), Make.Obj("Book", go, active: false) };
            return go;
        }

        static string[] Lines(string key, int count)
        {
            string[] lines = new string[count];
            // Keys run from key-0 to key-(count-1); for ("talk.chat", 3) they are talk.chat-0,
            // talk.chat-1 and talk.chat-2.
            for (int i = 0; i < count; i++) lines[i] = I18n.GetString(key + "-" + i);
            return lines;
        }
    }
}
