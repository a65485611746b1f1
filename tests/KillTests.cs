/*
 * Covers the player's violent actions: knife and bat kills, dragging a body, digging and filling
 * the grave, confessing to Taro, the action-button icon, and the insanity timer. KillAiko and
 * BuryAiko chain commands in a fixed order. The weapon must be picked up before going to Aiko, and
 * the hole must be dug before the body is dragged to Grave. Xp turns the Account's level and
 * experience into one running total, so a gain can be checked across a level-up.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class KillTests : GameTest
    {

        /// <summary>Takes the knife and stabs Aiko alone in the library.</summary>
        static string KillAiko() { return Printed("goto Knife", "key E", "wait 1", "goto Aiko", "key E", "wait 3"); }

        /// <summary>Digs the grave with the shovel, kills Aiko and drags her body into the hole.</summary>
        static void BuryAiko()
        {
            // Digging comes first, because the body can only go into the grave once the hole
            // exists.
            Do("goto Shovel", "key E", "wait 1", "goto Grave", "key E", "wait 5");
            KillAiko();
            // The key E right after the kill grabs the body, arriving at Grave takes it into the
            // hole, and the last key E lets it go.
            Do("key E", "wait 1", "goto Grave", "wait 1", "key E");
        }

        /// <summary>
        /// The XP of every finished level is summed and the current Experience added. For example,
        /// at Level 3 with the table starting {100, 200} and Experience 50, the total is 100 + 200
        /// + 50 = 350; at Level 1 it is just Experience.
        /// </summary>
        static int Xp() { return Account.levelXpTable.Take(Account.Level - 1).Sum() + Account.Experience; }

        /// <summary>
        /// Only exact text matches of bubbles on screen count.
        /// </summary>
        static bool Said(string line) { return Bubbles().Exists(l => l.text == line); }

        [Fact]
        public void Kill_KnifeKillsTheTargetAndLocksInput()
        {
            StartChapter();
            Do("goto Knife", "key E", "wait 1", "goto Aiko", "key E");
            // The kill animation and the input lock start at once, before the blow lands.
            Assert.True(Player.anim.GetTrigger(Hash.KnifeKill));
            Assert.False(Player.IsInputEnabled);
            // Within 1.2 seconds the hit sound, the death, the trigger collider, the blood effect
            // and the target counters have all taken effect.
            string printed = Printed("wait 1.2");
            Assert.Contains("sound hit-knife from Player", printed);
            Assert.False(Npc("Aiko").IsAlive);
            Assert.True(Npc("Aiko").GetComponent<CapsuleCollider>().isTrigger);
            Assert.NotNull(GameObject.Find("Effect-blood5(Clone)"));
            Assert.Equal(1, Game.DeadNpcCount);
            Assert.True(Game.IsTargetDead);
            Assert.NotNull(GameObject.Find("PortraitCross"));
            Do("wait 1");
            // One second later the screen is fully dark and input is back.
            Assert.Equal(1, Find<UITexture>("DarkTexture").color.a);
            Assert.True(Player.IsInputEnabled);
        }

        [Fact]
        public void Kill_BatHasItsOwnBlowSoundsAndLongerLock()
        {
            StartChapter();
            Do("goto Bat", "key E", "wait 1", "goto Aiko", "key E");
            Assert.True(Player.anim.GetTrigger(Hash.BatKill));
            string printed = Printed("wait 3");
            // (?s) lets the dot match across newlines, so hit-body must come before hit-bat
            // anywhere in the output.
            Assert.Matches("(?s)sound hit-body from Player.*sound hit-bat from Player", printed);
            Assert.DoesNotContain("hit-knife", printed);
            Assert.False(Player.IsInputEnabled);
            Assert.False(Npc("Aiko").IsAlive);
            Assert.NotNull(GameObject.Find("Effect-blood16(Clone)"));
            Do("wait 0.6");
            // Input is still locked at 3 seconds and back by 3.6 seconds, longer than the knife's
            // lock.
            Assert.True(Player.IsInputEnabled);
        }

        [Fact]
        public void Drag_BodyFollowsByItsNearestLimbUntilStoppedOrOver5Away()
        {
            StartChapter();
            KillAiko();
            NpcController aiko = Npc("Aiko");
            Transform[] limbs = aiko.npcPrefabReferences.draggableLimbs;
            // The nearest limb is found before E is pressed, because the joint must connect to
            // that limb.
            Rigidbody nearest = limbs.OrderBy(l => Vector3.Distance(l.position, Player.transform.position)).First().GetComponent<Rigidbody>();
            Do("key E", "wait 0.5");
            CharacterJoint joint = Player.GetComponentInChildren<CharacterJoint>();
            Assert.True(Player.anim.GetBool(Hash.Drag));
            Assert.Same(nearest, joint.connectedBody);
            Assert.Equal("dontdrag", Icon());
            // A body held fast is left behind once it is over 5 away.
            nearest.isKinematic = true;
            Do("goto Screwdriver", "wait 0.5");
            Assert.False(Player.anim.GetBool(Hash.Drag));
            Assert.Null(joint.connectedBody);
            nearest.isKinematic = false;
            Do("goto Aiko", "key E", "wait 0.5", "goto ChangingCloth");
            Assert.True(Vector3.Distance(aiko.transform.position, Player.transform.position) < 3);
            // The key E at ChangingCloth lets go, so the body stays within 3 of (8, 0, 8) while
            // the player walks on.
            Do("key E", "goto PlayersDesk");
            Assert.False(Player.anim.GetBool(Hash.Drag));
            Assert.Null(joint.connectedBody);
            Assert.True(Vector3.Distance(aiko.transform.position, new Vector3(8, 0, 8)) < 3);
        }

        [Fact]
        public void Grave_NeedsTheShovelAndHidesTheBodiesInItsHole()
        {
            StartChapter();
            Do("goto Grave", "key E");
            // Without a shovel the grave only draws this line from the player.
            Assert.True(Said("I need a shovel to dig here."));
            Do("goto Shovel", "key E", "wait 1", "goto Grave", "key E");
            Assert.True(Player.anim.GetTrigger(Hash.ShovelDig));
            Assert.Contains("sound dig from Player", Printed("wait 5"));
            Assert.NotNull(GameObject.Find("Hole"));
            KillAiko();
            // One body is dead and none is hidden yet.
            Assert.Equal("Hidden bodies: 0 of 1", Text("HiddenBodiesLabel"));
            Assert.Null(GameObject.Find("ConfessNowLabel"));
            // The hidden count rises as soon as the body arrives at Grave, with no key press.
            Do("key E", "wait 1", "goto Grave", "wait 1");
            Assert.Equal("Hidden bodies: 1 of 1", Text("HiddenBodiesLabel"));
            Assert.NotNull(GameObject.Find("ConfessNowLabel"));
            // One who dies in the hole was not counted, and takes nothing off when taken out.
            NpcController kenji = Npc("Kenji");
            // Kenji is alive when he enters the hole, so dying there does not add to the hidden
            // count.
            kenji.transform.position = GameObject.Find("Hole").transform.position;
            Do("wait 0.1");
            kenji.Die(0);
            Do("wait 0.5");
            kenji.transform.position = Vector3.zero;
            Do("wait 0.1");
            // There are now two dead, and taking Kenji out leaves the hidden count at 1.
            Assert.Equal("Hidden bodies: 1 of 2", Text("HiddenBodiesLabel"));
        }

        [Fact]
        public void Confess_WithTheTargetDeadAndHiddenWinsTheLevel()
        {
            StartChapter();
            BuryAiko();
            int experience = Xp();
            Do("goto Taro", "key E", "wait 2");
            // A won confession adds exactly 20 XP.
            Assert.Equal(experience + 20, Xp());
            Assert.Equal("Senpai is yours. Chapter complete!", Text("Text"));
            Assert.True(Said("Senpai... I have loved you for so long."));
            Assert.False(Game.isGameInProgress);
        }

        [Fact]
        public void Confess_WithoutDeathsIsRefusedAndWithBodiesAboutLosesTheLevel()
        {
            StartChapter();
            Do("goto Taro", "key E", "wait 1");
            // The opening line is one of two.
            Assert.True(Said("Senpai, will you go out with me?") || Said("Senpai, I have something to tell you..."));
            Assert.False(Game.isGameInProgress);
            Do("wait 5.5");
            // After the refusal the player is put back at the origin and the game resumes.
            Assert.Equal(Vector3.zero, Player.transform.position);
            Assert.True(Said("He turned me down... There must be someone else."));
            Assert.True(Game.isGameInProgress);
            // Aiko is killed but not hidden, so the next confession loses the level.
            KillAiko();
            Do("goto Taro", "key E", "wait 2");
            Assert.True(Said("I did it for you! She is gone now!"));
            Assert.True(Npc("Taro").anim.GetBool(Hash.Terrified));
            Do("wait 4.5");
            Assert.Equal("It's over. Chapter failed.", Text("Text"));
            int experience = Xp();
            // A success call after the level is lost changes neither the label nor the XP.
            Game.ConfessSuccess(20);
            Assert.Equal("It's over. Chapter failed.", Text("Text"));
            Assert.Equal(experience, Xp());
        }

        [Fact]
        public void ActionButton_FirstColliderAndTheNpcsStateDecide()
        {
            StartChapter();
            Do("goto Knife", "key E", "wait 1", "goto Aiko");
            // Next to Aiko with the knife the icon is takearms1. WeaponPrev switches to a slot
            // where the icon is dialog, and WeaponNext goes back to the knife.
            Assert.Equal("takearms1", Icon());
            Do("tap WeaponPrev");
            Assert.Equal("dialog", Icon());
            Do("tap WeaponNext", "key E", "wait 3");
            Assert.Equal("dragicon", Icon());
            Do("key E", "wait 0.5", "goto Grave");
            // While dragging at Grave the icon is dontdrag, and after E lets go it is dragicon
            // again.
            Assert.Equal("dontdrag", Icon());
            Do("key E");
            Assert.Equal("dragicon", Icon());
        }

        [Fact]
        public void Insanity_WearsOffSixtySecondsAfterTheFirstDeath()
        {
            StartChapter();
            KillAiko();
            Do("tap WeaponPrev", "goto Taro");
            // Within 60 seconds of the death, meeting Taro does not make the player embarrassed.
            Assert.False(Player.anim.GetBool(Hash.Embarrassed));
            Do("goto Grave", "wait 60", "goto Taro");
            Assert.True(Player.anim.GetBool(Hash.Embarrassed));
        }
    }
}
