// The host's part: the two scenes, made in code as the engine would load the scene files.
using UnityEngine;

namespace Example
{
    public static class Scenes
    {
        /// <summary>
        /// Prefabs are registered before the scenes, because Game loads NPC-Default and the weapons
        /// through Resources.Load while it is being built.
        /// </summary>
        public static void Register()
        {
            Prefabs.Register();
            Engine.RegisterScene("MainMenu", MainMenu);
            Engine.RegisterScene("Game", Game);
        }

        /// <summary>
        /// The menu is made of a UI root with the screen controller, the main screen's tweens and
        /// buttons, the hidden new game panel and the services object.
        /// </summary>
        static void MainMenu()
        {
            GameObject root = Make.Obj("UI Root");
            root.AddComponent<UIRoot>().minimumHeight = 720;
            Make.Add<ScreenController>(root, "ScreenController");
            GameObject screen = Make.Obj("MainScreen", root);
            MainScreen main = screen.AddComponent<MainScreen>();
            main.shakeIntensity = 10;
            // The background tween runs for 2 seconds and calls OnBackgroundTweenFinished on the
            // main screen when it finishes.
            main.background = Make.Tween<TweenPosition>(Make.Obj("Background", screen), 2);
            main.background.AddOnFinished(new EventDelegate(main, "OnBackgroundTweenFinished"));
            main.girl = Make.Tween<TweenPosition>(Make.Obj("Girl", screen, 200), 2);
            // The tween's start and end are both the girl's own spot, (200, 0, 0), so playing it
            // leaves her where she is.
            main.girl.from = main.girl.to = main.girl.transform.localPosition;
            // Continue, Achievements, Customize and Settings are made with a null method, so they
            // have no click handler.
            main.continueButton = Make.Button(screen, "Continue", main, null);
            main.newGameButton = Make.Button(screen, "NewGame", main, "OnNewGame");
            // NewGame swaps between the "button" and "button_pressed" sprites.
            main.newGameButton.normalSprite = "button";
            main.newGameButton.pressedSprite = "button_pressed";
            main.achievementsButton = Make.Button(screen, "Achievements", main, null);
            main.customizeButton = Make.Button(screen, "Customize", main, null);
            main.settingsButton = Make.Button(screen, "Settings", main, null);
            foreach (string name in new[] { "Exit", "Facebook", "Twitter", "Youtube", "Ads" })
                Make.Button(screen, name, main, name == "Exit" ? "OnExit" : name == "Ads" ? "OnAds" : "Open" + name);
            // The panel starts switched off, and its single button, named 1, calls
            // StartNewChapter.
            main.newGamePanel = Make.Obj("NewGamePanel", screen, active: false);
            Make.Button(main.newGamePanel, "1", main, "StartNewChapter");
            Services();
        }

        /// <summary>The object tagged GameController with the ads and analytics every scene has.</summary>
        static GameObject Services()
        {
            // The object is tagged GameController, with ads switched on in test mode.
            GameObject go = Make.Obj("GameController", tag: "GameController");
            AdsController ads = go.AddComponent<AdsController>();
            ads.canShowAds = true;
            ads.isTestMode = true;
            go.AddComponent<FlurryController>();
            return go;
        }

        /// <summary>
        /// Game builds the UI and HUD first, then the player, the services and the controller, the
        /// cameras, the level props, and the teacher last.
        /// </summary>
        static void Game()
        {
            GameObject root = Make.Obj("UI Root");
            root.AddComponent<UIRoot>().minimumHeight = 720;
            ScreenController screens = Make.Add<ScreenController>(root, "ScreenController");
            Hud(root);
            // The pause screen is made switched off and handed to the screen controller.
            screens.pauseScreen = PauseScreen(root);

            // The player starts before the GameController, which then gives the HUD the target.
            GameObject player = Player();
            GameObject controllerObject = Services();
            GameController controller = controllerObject.AddComponent<GameController>();
            // There are four schedule periods: 30, 60, 30 and 60 seconds, 180 in all.
            controller.dayScheduleDurations = new float[] { 30, 60, 30, 60 };
            controllerObject.AddComponent<HashIDs>();
            // The three flee points stand at corners of a 50 by 50 square centred on the origin.
            controllerObject.AddComponent<Waypoints>().waypoints = new[] {
                Make.Obj("FleePoint1", null, 25, 0, 25).transform,
                Make.Obj("FleePoint2", null, -25, 0, 25).transform,
                Make.Obj("FleePoint3", null, 25, 0, -25).transform
            };

            GameObject camera = Make.Obj("FancyCamera", tag: "MainCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<FancyCamera>();
            // The main camera gets a 0.2 second position tween, switched off until played.
            Make.Tween<TweenPosition>(camera, 0.2f);
            Make.Obj("TouchCamera").AddComponent<TouchCamera>();
            // The camera anchors are children of the player, so they follow it: the pivot at 1.7
            // high, the talk anchor 3 behind and the player's own camera 1.48 behind.
            Make.Obj("CameraPivot", player, 0, 1.7f, 0);
            Make.Obj("CameraAnchorTalk", player, 0, 1.7f, -3);
            Make.Obj("PlayersCamera", player, 0, 1.7f, -1.48f).AddComponent<PlayersCamera>().gameObject.AddComponent<Camera>();
            CameraCollision collision = Make.Add<CameraCollision>(null, "CollisionCamera");
            // This needs the CameraAnchor child that Player() made. If Player had not run first,
            // Find would return null and reading gameObject would throw.
            collision.lookAtPoint = player.transform.Find("CameraAnchor").gameObject;
            collision.distance = 3;
            // The spawn point sits at the origin and is tagged PlayerSpawnPosition.
            Make.Obj("PlayerSpawn", null, 0, 0, 0, "PlayerSpawnPosition");
            // A wall, on the layer that blocks the NPCs' sight.
            GameObject wall = Make.Obj("Wall", null, 0, 0, 12);
            wall.layer = 8;
            // The wall is 10 wide, 2 tall and 0.5 thick, with its centre 1 up so it stands on the
            // ground at z 12.
            BoxCollider wallBox = wall.AddComponent<BoxCollider>();
            wallBox.size = new Vector3(10, 2, 0.5f);
            wallBox.center = Vector3.up;

            // Each weapon is loaded from its registered prefab, renamed, and placed in its own
            // quadrant around the origin.
            PlaceWeapon(Weapon.WeaponType.kitchenKnife, "Knife", -6, -4);
            PlaceWeapon(Weapon.WeaponType.screwdriver, "Screwdriver", 4, -4);
            PlaceWeapon(Weapon.WeaponType.shovel, "Shovel", -4, 4);
            PlaceWeapon(Weapon.WeaponType.baseballBat, "Bat", 4, 4);

            // The grave's 2 × 1 × 2 trigger marks where it is reached. The hole child starts
            // switched off, with a larger 4 × 2 × 4 trigger and a GraveCollisionDetector.
            GameObject grave = Make.Obj("Grave", null, -10, 0, 10, "Grave");
            Make.Trigger(grave, 2, 1);
            GameObject hole = Make.Obj("Hole", grave, active: false);
            hole.AddComponent<GraveCollisionDetector>();
            Make.Trigger(hole, 4, 2);
            grave.AddComponent<Grave>().hole = hole;

            // ChangingCloth is a tagged spot with a 2 × 2 × 2 trigger.
            Make.Trigger(Make.Obj("ChangingCloth", null, 8, 0, 8, "ChangingCloth"), 2, 2);
            GameObject stairs = Make.Obj("Stairs", null, -20, 0, 0);
            Make.Trigger(stairs, 4, 2);
            StairsDirection slope = stairs.AddComponent<StairsDirection>();
            // With BaseUnitController.FixedUpdate, moving along +x at 1 unit per second lifts a
            // body by tan 30°, about 0.58 units per second; moving along -x lowers it by the same
            // amount.
            slope.angle = 30;
            slope.upDirection = Vector3.right;
            GameObject desk = Make.Obj("PlayersDesk", null, 8, 0, -8, "PlayersDesk");
            Make.Trigger(desk, 2, 2);
            // The desk's children are two anchors behind it, a sitting camera anchor and a head IK
            // target.
            Make.Obj("anchor", desk, 0, 0, -0.5f);
            Make.Obj("anchor_2", desk, 0, 0, -1.5f);
            Make.Obj("CameraAnchorSitDesk", desk, 0, 1.4f, -1);
            Make.Obj("headIkTarget", desk, 0, 0.8f, 0.3f);

            // The bench has three drinking seats at (15, 0, 3), the library one reading seat, and
            // the teacher's desk one desk seat.
            Seats("Bench", UsableTalkBench.SitAnimationType.sitDrink, 15, 0, 3);
            Seats("Library", UsableTalkBench.SitAnimationType.sitRead, -15, -10, 1);
            Seats("TeachersDesk", UsableTalkBench.SitAnimationType.sitDesk, 0, -20, 1);

            // The teacher is the student prefab, changed after it is instantiated at (0, 0, -18),
            // in front of TeachersDesk.
            GameObject teacher = (GameObject)Object.Instantiate(Resources.Load("NPC-Default"), new Vector3(0, 0, -18), Quaternion.identity);
            teacher.name = "Teacher";
            teacher.tag = "Teacher";
            // Swapping the AI child's animator gives the teacher the CorpseTeacherState and
            // MurderTeacherState reactions.
            teacher.GetComponentInChildren<AiEventsDetector>().GetComponent<Animator>().runtimeAnimatorController = Prefabs.TeacherStates;
            NpcController teacherNpc = teacher.GetComponent<NpcController>();
            teacherNpc.ChangeWear(NpcController.WearTypes.teacher);
            teacherNpc.npcMeta.name = "Teacher";
            teacherNpc.npcMeta.tag = "Teacher";
            // The teacher's one usable object is TeachersDesk, the seat group made above, with a
            // usingTime of 1000.
            teacherNpc.npcMeta.usableObjectAndTimeMeta = new[] { new UsableObjectAndTimeMeta { usableObject = "TeachersDesk", usingTime = 1000 } };
        }

        static void PlaceWeapon(Weapon.WeaponType type, string name, float x, float z)
        {
            // This loads the prefab registered under the type's path and places it on the ground
            // at (x, 0, z).
            Object.Instantiate(Resources.Load(Weapon.WeaponResourcePath(type)), new Vector3(x, 0, z), Quaternion.identity).name = name;
        }

        static void Seats(string name, UsableTalkBench.SitAnimationType type, float x, float z, int count)
        {
            GameObject go = Make.Obj(name, null, x, 0, z);
            UsableTalkBench bench = go.AddComponent<UsableTalkBench>();
            bench.sitAnimationType = type;
            bench.patrolWayPoints = new GameObject[count];
            // The seats stand round the middle, each facing it.
            for (int i = 0; i < count; i++) {
                // For a count of 3 the turns are 0°, 120° and 240°.
                Quaternion turn = Quaternion.Euler(0, 360f * i / count, 0);
                GameObject seat = Make.Obj("Seat" + (i + 1), go);
                // Each seat stands one unit out from the middle along its turn; a single seat
                // stays on the middle itself.
                seat.transform.localPosition = turn * Vector3.forward * (count > 1 ? 1 : 0);
                // Each seat is turned a further 180° so it faces the middle.
                seat.transform.localRotation = turn * Quaternion.Euler(0, 180, 0);
                bench.patrolWayPoints[i] = seat;
            }
        }

        static GameObject Player()
        {
            // The player is tagged Player, which is how Device.Goto finds it.
            GameObject go = Make.Obj("Player", tag: "Player");
            PlayerController player = go.AddComponent<PlayerController>();
            player.walkSpeed = 0.5f;
            // Freezing rotation keeps physics from tipping the player over.
            go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            go.AddComponent<Animator>().runtimeAnimatorController = Prefabs.BodyStates;
            // The trigger is 1.5 × 2 × 1.5 with its centre at (0, 1, 0.5), half a unit in front of
            // the player.
            Make.Trigger(go, 1.5f, 2, 0.5f);
            Make.Obj("CameraAnchor", go, 0, 1.6f, 0);
            Make.Obj("CameraStartPosition", go, 0, 2.5f, -5);
            Make.Obj("TeachersAnchor", go, 0, 0, -1);
            // The hearing box is 12 wide and deep and the senpai box 4, both 3 tall.
            Make.Trigger(Make.Add<PlayerHearing>(go, "Hearing").gameObject, 12, 3);
            Make.Trigger(Make.Add<PlayersSenpaiTrigger>(go, "SenpaiTrigger").gameObject, 4, 3);
            // The joint is placed 0.8 up and 0.6 in front of the player.
            Make.Add<CharacterJoint>(go, "DragJoint").transform.localPosition = new Vector3(0, 0.8f, 0.6f);
            CharacterSound sound = Make.Add<CharacterSound>(go, "Sound");
            sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
            sound.footSteps = new[] { Make.Clip("footstep-1"), Make.Clip("footstep-2") };
            sound.digGrave = Make.Clip("dig");
            sound.hitKnife = Make.Clip("hit-knife");
            sound.hitBat = Make.Clip("hit-bat");
            sound.hitBody = Make.Clip("hit-body");
            sound.hitShovel = Make.Clip("hit-shovel");
            sound.alert = Make.Clip("alert");
            // The school uniform is worn at the start, and the sport uniform is made switched off.
            player.appearances = new[] { Appearance(go, "SchoolUniform", true), Appearance(go, "SportUniform", false) };
            return go;
        }

        static PlayerPrefabReferences Appearance(GameObject player, string name, bool active)
        {
            PlayerPrefabReferences look = Make.Add<PlayerPrefabReferences>(player, name, active);
            GameObject go = look.gameObject;
            look.avatar = new Avatar { name = name };
            look.head = Make.Obj("Head", go, 0, 1.6f, 0).transform;
            look.leftFoot = Make.Obj("LeftFoot", go, -0.1f, 0.1f, 0).transform;
            look.rightFoot = Make.Obj("RightFoot", go, 0.1f, 0.1f, 0).transform;
            look.rightHandWeaponIK = Make.Obj("RightHandIK", go, 0.3f, 1, 0.3f).transform;
            look.leftHandWeaponIK = Make.Obj("LeftHandIK", go, -0.3f, 1, 0.3f).transform;
            // There is one switched-off weapon object for each WeaponType name, empty included,
            // all at the right hand's spot, and in the enum's value order.
            look.weapons = System.Array.ConvertAll(System.Enum.GetNames(typeof(Weapon.WeaponType)), n => Make.Obj(n, go, 0.3f, 1, 0.3f, active: false));
            return look;
        }

        static void Hud(GameObject root)
        {
            GameObject go = Make.Obj("HUD", root);
            HUD hud = go.AddComponent<HUD>();
            hud.joystick = Make.Add<Joystick>(Make.Obj("JoystickArea", go), "Joystick");
            Make.Add<UITexture>(hud.joystick.gameObject, "joystickBG");
            Make.Add<UITexture>(hud.joystick.gameObject, "joystickImage");
            hud.fastTimer = Make.Sprite(go, "FastTimer", "fasttimer", false).gameObject;
            hud.actionButton = Make.Button(go, "ActionButton", hud, "ActionButtonClick").gameObject;
            // Make.Button leaves the button active, so it is switched off here afterwards.
            hud.actionButton.SetActive(false);
            hud.actionButtonIcon = Make.Sprite(hud.actionButton, "ActionIcon", null);
            hud.pauseButton = Make.Button(go, "PauseButton", hud, "PauseButtonClick").gameObject;
            hud.darkTexture = Make.Add<UITexture>(go, "DarkTexture");
            // The dark texture starts as transparent black for the 1 second colour tween.
            hud.darkTexture.color = new Color(0, 0, 0, 0);
            Make.Tween<TweenColor>(hud.darkTexture.gameObject, 1);
            hud.redTexture = Make.Add<UITexture>(go, "RedTexture");
            // The red and pink textures start invisible; red's fade runs from 0 to 1 over a
            // second, and pink's from 1 to 0 over 1.5 seconds.
            hud.redTexture.alpha = 0;
            Make.Fade(hud.redTexture.gameObject, 0, 1, 1);
            hud.fadePinkTexture = Make.Add<UITexture>(go, "PinkFade");
            hud.fadePinkTexture.alpha = 0;
            Make.Fade(hud.fadePinkTexture.gameObject, 1, 0, 1.5f);
            hud.portraitTexture = Make.Add<UITexture>(go, "Portrait");
            hud.portraitCross = Make.Sprite(go, "PortraitCross", "cross", false);
            GameObject selector = Make.Obj("WeaponSelector", go);
            hud.weaponComponentSprite = Make.Sprite(selector, "WeaponSprite", null);
            Make.Button(selector, "WeaponNext", hud, "SwitchWeaponNext");
            Make.Button(selector, "WeaponPrev", hud, "SwitchWeaponPrev");
            hud.dialogsLabel = Make.Label(go, "DialogLabel");
            // When played, the dialog label fades out over 3 seconds and the chat log label over
            // 1.
            Make.Fade(hud.dialogsLabel.gameObject, 1, 0, 3);
            hud.fpsLabel = Make.Label(go, "FpsLabel");
            hud.versionLabel = Make.Label(go, "VersionLabel", "1.0");
            hud.scheduleLabel = Make.Label(go, "ScheduleLabel");
            // The hidden bodies, confess now and target eliminated labels start switched off, the
            // last two with their localized text already set.
            hud.hiddenBodiesLabel = Make.Label(go, "HiddenBodiesLabel", "", false);
            hud.confessNowLabel = Make.Label(go, "ConfessNowLabel", I18n.GetString("ui.hud.confess_now"), false);
            hud.chatLogLabel = Make.Label(go, "ChatLogLabel");
            Make.Fade(hud.chatLogLabel.gameObject, 1, 0, 1);
            hud.targetNameLabel = Make.Label(go, "TargetNameLabel");
            hud.targetInfoLabel = Make.Label(go, "TargetInfoLabel");
            hud.targetEliminatedLabel = Make.Label(go, "TargetEliminatedLabel", I18n.GetString("ui.hud.target_eliminated"), false);
        }

        static GameObject PauseScreen(GameObject root)
        {
            // The screen is made switched off; Game hands it to ScreenController.pauseScreen.
            GameObject go = Make.Obj("PauseScreen", root, active: false);
            PauseScreen pause = go.AddComponent<PauseScreen>();
            pause.shareVideoButton = Make.Button(go, "Share", pause, "ShareVideo").gameObject;
            pause.editVideoButton = Make.Button(go, "Edit", pause, "EditVideo").gameObject;
            pause.openEveryplayButton = Make.Button(go, "OpenEveryplay", pause, "OpenEveryplay").gameObject;
            pause.startRecordingButton = Make.Button(go, "Record", pause, "StartRecording").gameObject;
            Make.Label(pause.startRecordingButton, "Label", I18n.GetString("ui.pausescreen.start_record"));
            pause.startRecordingButtonIcon = Make.Sprite(pause.startRecordingButton, "RecordIcon", "record");
            pause.stopRecordingButtonIcon = Make.Sprite(pause.startRecordingButton, "StopIcon", "stop");
            // Both icons sit on the record button, and the stop icon's sprite starts disabled, so
            // only the record icon shows.
            pause.stopRecordingButtonIcon.enabled = false;
            foreach (string name in new[] { "Close", "Restart", "Ads", "Facebook", "Twitter", "Youtube" })
                Make.Button(go, name, pause, name == "Close" ? "OnClose" : name == "Restart" ? "OnRestart" : name == "Ads" ? "OnAds" : "Open" + name);
            return go;
        }
    }
}
