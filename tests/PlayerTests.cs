/*
 * Exercises player control in a freshly started chapter. Stick input sets the animator's speed and
 * rotation and triggers turn, wall and embarrassment states, and stairs tilt the rigidbody's
 * velocity. The action button's icon follows the nearest object, and weapons are picked up, cycled
 * and dropped. Talking, changing clothes and sitting at a desk each change the UI, the appearance,
 * the camera or the time scale. Every test starts with StartChapter, drives input through Do's
 * text commands, and then reads animator values and scene objects.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayerTests : GameTest
    {

        [Fact]
        public void Walking_StickDrivesSpeedAndTurnAndSenpaiSlowsToAWalk()
        {
            StartChapter();
            Do("stick 0 1", "wait 1");
            // One second of full forward stick brings speedFloat to 1 within two decimals and
            // leaves rotateFloat near 0.
            Assert.Equal(1, Player.anim.GetFloat(Hash.speedFloat), 2);
            Assert.Equal(0, Player.anim.GetFloat(Hash.rotateFloat), 1);
            Do("stick 1 0", "wait 2");
            // A pure sideways stick holds rotateFloat at 90, compared after rounding to whole
            // degrees.
            Assert.Equal(90, Player.anim.GetFloat(Hash.rotateFloat), 0);
            Do("stick 0 -1");
            // Reversing the stick straight back sets Turn180R at once, with no wait.
            Assert.True(Player.anim.GetBool(Hash.Turn180R));
            // The test places the player at z = 11 facing +z and expects the next forward push
            // from rest to set HitWall.
            Player.transform.position = new Vector3(0, 0, 11);
            Player.transform.rotation = Quaternion.identity;
            Do("stick 0 0", "wait 0.5", "stick 0 1");
            Assert.True(Player.anim.GetBool(Hash.HitWall));
            // Pushing toward Taro sets Embarrassed, halves speedFloat to 0.5 and makes RedTexture
            // visible.
            Do("stick 0 0", "goto Taro", "stick 0 1", "wait 1");
            Assert.True(Player.anim.GetBool(Hash.Embarrassed));
            Assert.Equal(0.5f, Player.anim.GetFloat(Hash.speedFloat), 2);
            Assert.True(Find<UITexture>("RedTexture").alpha > 0);
        }

        [Fact]
        public void Walking_OnStairsTheBodyClimbsAlongTheirUpDirectionAndDescendsAgainstIt()
        {
            StartChapter();
            Rigidbody body = Player.cachedRigidbody;
            Do("goto Stairs");
            body.velocity = new Vector3(2, 0, 0);
            Do("wait 0.02");
            // The checks expect a 30 degree slope: a horizontal speed of 2 along +x gets a
            // vertical part of 2·tan 30° ≈ 1.155 within one short step, and −x gives −1.155. On
            // the spawn floor the vertical part stays 0.
            Assert.Equal(2 * Mathf.Tan(30 * Mathf.Deg2Rad), body.velocity.y, 3);
            body.velocity = new Vector3(-2, 0, 0);
            Do("wait 0.02");
            Assert.Equal(-2 * Mathf.Tan(30 * Mathf.Deg2Rad), body.velocity.y, 3);
            Do("goto PlayerSpawn");
            body.velocity = new Vector3(2, 0, 0);
            Do("wait 0.02");
            Assert.Equal(0, body.velocity.y);
        }

        [Fact]
        public void Walking_StopClipFollowsTheSpeedBeforeTheStop()
        {
            StartChapter();
            // A short push at full stick ends in the run stop, while the same push at 0.3 ends in
            // the walk stop, and only one of the two flags is set each time.
            Do("stick 0 1", "wait 0.2", "stick 0 0");
            Assert.True(Player.anim.GetBool(Hash.StopRightRun));
            Assert.False(Player.anim.GetBool(Hash.StopRightWalk));
            Do("stick 0 0.3", "wait 0.2", "stick 0 0");
            Assert.True(Player.anim.GetBool(Hash.StopRightWalk));
            Assert.False(Player.anim.GetBool(Hash.StopRightRun));
        }

        [Fact]
        public void ActionButton_IconFollowsWhatIsNearAndEPressesIt()
        {
            StartChapter();
            Assert.Null(Icon());
            // Pairs of object name and expected action icon; moving next to each object must
            // switch the icon to its own value.
            string[][] near = { new[] { "Knife", "dragicon" }, new[] { "ChangingCloth", "change" }, new[] { "PlayersDesk", "chair" },
                new[] { "Grave", "dig" }, new[] { "Taro", "love" } };
            foreach (string[] n in near) {
                Do("goto " + n[0]);
                Assert.Equal(n[1], Icon());
            }
            Do("goto Aiko");
            Assert.Equal("dialog", Icon());
            Assert.Equal("Aiko", Text("TargetNameLabel"));
            // Pressing E while paused must not fire Pick; once the menu is closed, the same key
            // does.
            Do("goto Knife", "tap PauseButton", "key E", "tap Close");
            Assert.False(Player.anim.GetTrigger(Hash.Pick));
            Do("key E");
            Assert.True(Player.anim.GetTrigger(Hash.Pick));
        }

        [Fact]
        public void Weapons_PickedUpWeaponIsEquippedAndShown()
        {
            StartChapter();
            Assert.Null(GameObject.Find("WeaponSelector"));
            Do("goto Knife", "key E", "wait 1");
            Assert.True(Player.anim.GetBool(Hash.HasWeapon));
            Assert.Equal("weapon_knife", Find<UISprite>("WeaponSprite").spriteName);
            // The weapon type, cast to int, indexes the appearance's weapons array, and the
            // matching model must be active once the knife is in hand.
            Assert.True(Player.CurrentAppearance.weapons[(int)Weapon.WeaponType.kitchenKnife].activeSelf);
            Assert.Null(GameObject.Find("Knife"));
            Assert.NotNull(GameObject.Find("WeaponSelector"));
        }

        [Fact]
        public void Weapons_SwitchWrapsBothWaysAndDropsABigWeapon()
        {
            StartChapter();
            // With the knife and screwdriver held, Next from the screwdriver wraps round to bare
            // hands, and Prev steps back to the screwdriver.
            Do("goto Knife", "key E", "wait 1", "goto Screwdriver", "key E", "wait 1", "tap WeaponNext");
            Assert.Equal("weapon_hands", Find<UISprite>("WeaponSprite").spriteName);
            Do("tap WeaponPrev");
            Assert.Equal("weapon_screwdriver", Find<UISprite>("WeaponSprite").spriteName);
            // A Next tapped 0.2 s after picking up the bat leaves the bat still shown a second
            // later.
            Do("goto Bat", "key E", "wait 0.2", "tap WeaponNext", "wait 1");
            Assert.Equal("weapon_bat", Find<UISprite>("WeaponSprite").spriteName);
            Do("tap WeaponNext");
            Assert.Equal("weapon_hands", Find<UISprite>("WeaponSprite").spriteName);
            // Switching away from the bat leaves exactly one bat in the scene, lying within 2
            // units of the player. Prev then skips it and goes to the screwdriver.
            Weapon dropped = Assert.Single(Object.FindObjectsOfType<Weapon>(), w => w.weaponType == Weapon.WeaponType.baseballBat);
            Assert.True(Vector3.Distance(dropped.transform.position, Player.transform.position) < 2);
            Do("tap WeaponPrev");
            Assert.Equal("weapon_screwdriver", Find<UISprite>("WeaponSprite").spriteName);
        }

        [Fact]
        public void Talk_ButtonAtALivingNpcWithoutWeaponShowsTheDialogLabel()
        {
            StartChapter();
            Do("goto Yuki", "key E");
            Assert.Equal("I'd better not talk to anyone now.", Text("DialogLabel"));
            Assert.True(Find<UILabel>("DialogLabel").alpha > 0.9f);
        }

        [Fact]
        public void Clothes_ChangingClothSwapsAppearanceBehindPinkFade()
        {
            StartChapter();
            // At 0.3 s the pink fade covers the screen, input is off and the school uniform is
            // still worn. By 2.3 s the sport uniform is worn, its avatar drives the animator, the
            // school uniform object is hidden and input is back.
            Do("goto ChangingCloth", "key E", "wait 0.3");
            Assert.True(Find<UITexture>("PinkFade").alpha > 0.5f);
            Assert.False(Player.IsInputEnabled);
            Assert.Equal("SchoolUniform", Player.CurrentAppearance.name);
            Do("wait 2");
            Assert.Equal("SportUniform", Player.CurrentAppearance.name);
            Assert.Same(Player.CurrentAppearance.avatar, Player.anim.avatar);
            Assert.False(GameObject.Find("Player").transform.Find("SchoolUniform").gameObject.activeSelf);
            Assert.True(Player.IsInputEnabled);
        }

        [Fact]
        public void Desk_SittingMovesCameraAndTriplesTimeUntilStandingUp()
        {
            StartChapter();
            Do("goto PlayersDesk", "key E", "wait 1");
            Transform cam = GameObject.Find("FancyCamera").transform;
            // While seated, the camera must end within 2 units of this point and keep moving.
            Vector3 anchor = new Vector3(8, 1.4f, -9);
            Assert.True(Player.anim.GetBool(Hash.SitDesk));
            Assert.Equal(3, Time.timeScale);
            Assert.NotNull(GameObject.Find("FastTimer"));
            Assert.True(Vector3.Distance(cam.position, anchor) <= 2);
            Vector3 shaken = cam.position;
            Do("wait 0.5");
            Assert.NotEqual(shaken, cam.position);
            // Pausing and closing the menu must bring back the tripled time scale, not reset it.
            Do("tap PauseButton", "tap Close");
            Assert.Equal(3, Time.timeScale);
            Do("key E", "wait 1");
            Assert.False(Player.anim.GetBool(Hash.SitDesk));
            Assert.Equal(1, Time.timeScale);
            Assert.Null(GameObject.Find("FastTimer"));
            Assert.False(cam.GetComponent<TweenPosition>().enabled);
            // Sitting down again and then restarting from the pause menu must leave the time scale
            // at 1.
            Do("key E", "wait 1", "tap PauseButton", "tap Restart");
            Assert.Equal(1, Time.timeScale);
        }
    }
}
