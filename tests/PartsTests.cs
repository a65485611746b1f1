/*
 * Checks small pieces of game behaviour by driving play through text commands passed to the
 * GameTest helpers Do and Printed. The pieces are footstep, dig and hit sounds, a frame timer that
 * still runs when the time scale is zero, idle animation indices, where blood effects are placed
 * and when they disappear, and a coroutine that turns a body toward a target. Each test then reads
 * scene objects, animator parameters or Time.timeScale.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PartsTests : GameTest
    {
        [Fact]
        public void Sounds_FootstepsAtMostOneAQuarterSecond_DigAndHit()
        {
            StartChapter();
            // Splitting on the marker gives one more piece than there are matches, so 4 to 6
            // pieces means 3 to 5 footstep sounds in one second of full forward stick.
            Assert.InRange(Printed("stick 0 1", "wait 1").Split("sound footstep-").Length, 4, 6);
            Do("stick 0 0", "wait 1");
            Assert.DoesNotContain("footstep", Printed("wait 1"));
            // The shovel picked up here is the one whose hit sound is expected when the player
            // uses it on Aiko below.
            Assert.Contains("sound dig from Player", Printed("goto Shovel", "key E", "wait 1", "goto Grave", "key E", "wait 1"));
            Assert.Contains("sound hit-shovel from Player", Printed("wait 4", "goto Aiko", "key E", "wait 1"));
        }

        [Fact]
        public void SmallParts_CallbackTimerIdleIndexEffectsAutoDestroyTweenLookAt()
        {
            // Seeding Unity's random generator makes the idle indices checked below repeatable.
            UnityEngine.Random.InitState(1);
            Do("tap NewGame", "tap 1", "wait 0.1");
            GameObject frame1 = GameObject.Find("Frame1");
            // With timeScale at 0, Frame2 still appears between 4.8 and 5.2 seconds, so the frame
            // timer does not depend on scaled time.
            Time.timeScale = 0;
            Do("wait 4.8");
            Assert.Null(GameObject.Find("Frame2"));
            Do("wait 0.4");
            Assert.NotNull(GameObject.Find("Frame2"));
            // Uses == null instead of Assert.Null because Unity's overloaded equality reports a
            // destroyed component as null, which shows the CallbackTimer removed itself after
            // firing.
            Assert.True(frame1.GetComponent<CallbackTimer>() == null);
            Time.timeScale = 1;
            Do("tap Skip", "wait 1.1");

            // Every unit's IdleIndex must be 0 or 1, and with this seed both values occur.
            int[] idle = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<BaseUnitController>(), u => u.anim.GetInteger(Animator.StringToHash("IdleIndex")));
            Assert.Contains(0, idle);
            Assert.Contains(1, idle);
            Assert.All(idle, i => Assert.InRange(i, 0, 1));

            Effects.Blood1(new Vector3(1, 0, 2), Quaternion.identity);
            Effects.Blood2(new Vector3(3, 0, 4), Quaternion.identity);
            // The two helpers spawn clones of different prefabs, so each is found by its own clone
            // name and must sit exactly at the position it was given.
            GameObject blood1 = GameObject.Find("Effect-blood5(Clone)"), blood2 = GameObject.Find("Effect-blood16(Clone)");
            Assert.Equal(new Vector3(1, 0, 2), blood1.transform.position);
            Assert.Equal(new Vector3(3, 0, 4), blood2.transform.position);

            Transform who = Player.transform, at = GameObject.Find("CameraAnchorSitDesk").transform;
            // The target direction has its height zeroed, so the angle measures only the turn in
            // the ground plane.
            Vector3 way = new Vector3(at.position.x, 0, at.position.z) - who.position;
            float start = Vector3.Angle(who.forward, way);
            Player.StartCoroutine(UsableTalkBench.TweenLookAt(who, at));
            Do("wait 0.14");
            // After 0.14 s the turn is still under way: at least 10 degrees off the target and at
            // least 10 degrees closer than at the start. By 0.34 s it is within 0.1 degree.
            Assert.InRange(Vector3.Angle(who.forward, way), 10, start - 10);
            Do("wait 0.2");
            Assert.InRange(Vector3.Angle(who.forward, way), 0, 0.1f);

            Do("wait 2.6");
            // The blood effects were spawned about 2.94 s ago and still exist; by about 3.14 s
            // both are destroyed, which the overloaded null checks detect.
            Assert.True(blood1 != null && blood2 != null);
            Do("wait 0.2");
            Assert.True(blood1 == null && blood2 == null);
        }
    }
}
