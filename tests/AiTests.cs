/*
 * Drives a started chapter with timed commands and checks how NPCs react to a dead body or an
 * armed player. Each test follows the same order. It starts the chapter, waits 3 seconds so the
 * NPCs reach their places, places a body with Body, and moves the Player to set its distance from
 * that body. It then advances time with Do or Printed and reads NPC state names, animator bools,
 * printed sound lines and the HUD "Text" label. The player's distance from the body decides the
 * reaction: a plain corpse, a murder, or a knock-out by a teacher.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    // Aiko reads alone at (-15, 0, -10) facing -z; a body at (-15, 0, -12) is in her view.
    public class AiTests : GameTest
    {
        [Fact]
        public void Ai_NpcThatSeesABodyFetchesTheNearestTeacherWhoWalksThereNervous()
        {
            StartChapter();
            // FarTeacher sits on Bench for a long time about 54 away from the body (dx 40, dz 37),
            // so the test shows that only the nearer Teacher is sent.
            NpcController.SpawnNpc(new NpcMeta { name = "FarTeacher", tag = "Teacher", x = 25, z = 25,
                usableObjectAndTimeMeta = new[] { new UsableObjectAndTimeMeta { usableObject = "Bench", usingTime = 1000 } } });
            Do("wait 3");
            NpcController aiko = Npc("Aiko"), teacher = Npc("Teacher");
            NpcController body = Body("Kenji", -15, -12);
            // At z -16.4 the player is 4.4 from the body at z -12, just over the murder distance
            // of 4, so Aiko sees a plain corpse.
            Player.transform.position = new Vector3(-15, 0, -16.4f);
            string printed = Printed("wait 1.5");
            // 1.5 seconds after the body appears, Aiko is already terrified in CorpseState while
            // the teacher has not yet left NormalState.
            Assert.True(In(aiko, "CorpseState") && aiko.anim.GetBool(Hash.Terrified) && In(teacher, "NormalState"));
            Do("wait 21");
            Assert.True(In(teacher, "CorpseTeacherState"));
            // The teacher is not nervous while walking to the body, only once it gets there.
            Assert.False(teacher.anim.GetBool(Hash.NervousLook));
            printed += Printed("wait 18");
            Vector3 gap = teacher.transform.position - body.transform.position;
            // Only x and z are compared, so the difference in height between the standing teacher
            // and the lying body does not count.
            Assert.True(new Vector2(gap.x, gap.z).magnitude < 0.3f);
            Assert.True(teacher.anim.GetBool(Hash.NervousLook));
            // A plain corpse never raises an alert on the player, unlike the murder case.
            Assert.DoesNotContain("sound alert", printed);
        }

        [Fact]
        public void Ai_BodySeenWithThePlayerCloserThan4IsMurder_TheNpcFleesSpreadsThePanicCallsATeacherAndThePlayerIsSpotted()
        {
            StartChapter();
            Do("wait 3");
            NpcController aiko = Npc("Aiko");
            Body("Kenji", -15, -12);
            // At z -15.8 the player is 3.8 from the body, under 4, so the body counts as murder.
            Player.transform.position = new Vector3(-15, 0, -15.8f);
            string printed = Printed("wait 1.6");
            Assert.True(In(aiko, "MurderState") && aiko.anim.GetBool(Hash.Terrified));
            // Split returns one more piece than there are matches, so 2 means exactly one alert
            // about the Player.
            Assert.Equal(2, printed.Split("sound alert from Player").Length);
            Vector3 flee = GameObject.Find("FleePoint1").transform.position;
            float before = Vector3.Distance(aiko.transform.position, flee);
            Do("wait 3");
            // In 3 seconds Aiko must get 2.5 to 2.8 closer to FleePoint1, which is about 0.83 to
            // 0.93 per second.
            Assert.InRange(before - Vector3.Distance(aiko.transform.position, flee), 2.5f, 2.8f);
            // Ahead of her and out of the body's sight, a student flees and a teacher is called, by her alone.
            NpcController yuki = Npc("Yuki"), teacher = Npc("Teacher");
            // Yuki is put about 2.1 ahead of Aiko and the teacher about 4.2 ahead, so both are
            // near her and not near the body.
            yuki.transform.position = aiko.transform.position + new Vector3(1.5f, 0, 1.5f);
            teacher.transform.position = aiko.transform.position + new Vector3(3, 0, 3);
            Do("wait 0.7");
            Assert.True(In(yuki, "MurderState") && In(teacher, "CorpseTeacherState") && aiko.anim.GetBool(Hash.NervousLook));
            // No end-of-level label is shown yet.
            Assert.Null(Text("Text"));
        }

        [Fact]
        public void Ai_TeacherWhoSeesThePlayerByABodyKnocksOutThePlayer()
        {
            StartChapter();
            Do("wait 3");
            NpcController teacher = Npc("Teacher");
            Body("Kenji", 0, -22);
            // The player stands 3 from the body at z -22, in the teacher's view.
            Player.transform.position = new Vector3(0, 0, -25);
            Do("wait 1.5");
            // The teacher has switched to MurderTeacherState but has not reached the player, so
            // input is still on.
            Assert.True(In(teacher, "MurderTeacherState") && Player.IsInputEnabled);
            Do("wait 6");
            Assert.False(Player.IsInputEnabled);
            // Once the player is knocked out, the teacher stands on the player's TeachersAnchor
            // child.
            Assert.True(Vector3.Distance(teacher.transform.position, Player.transform.Find("TeachersAnchor").position) < 0.01f);
            Assert.Null(Text("Text"));
            Do("wait 6");
            // The level is lost 6 seconds after the knock-out.
            Assert.Equal(Lost, Text("Text"));
        }

        [Fact]
        public void Ai_SenpaiFleeingLosesTheLevel()
        {
            StartChapter();
            Do("wait 3");
            Body("Aiko", 15, 0);
            Player.transform.position = new Vector3(15, 0, -3);
            Do("wait 1.5");
            // The body is Aiko's and Taro is the one who flees, which ends the level.
            Assert.True(In(Npc("Taro"), "MurderState"));
            string[] said = Npc("Taro").GetComponent<NpcChatResponseList>().terrifiedResponsesSenpai;
            // At least one bubble must show a line from Taro's terrifiedResponsesSenpai list.
            Assert.Contains(Bubbles(), l => System.Array.IndexOf(said, l.text) >= 0);
            Assert.Null(Text("Text"));
            Do("wait 2");
            Assert.Equal(Lost, Text("Text"));
        }

        [Fact]
        public void Ai_NpcThatSeesThePlayerArmedSaysAStrangeLineAndWatches()
        {
            StartChapter();
            NpcController aiko = Npc("Aiko");
            Player.transform.position = new Vector3(-15, 0, -13);
            Do("wait 3");
            // While unarmed and close to Aiko, the player draws no bubble and no look.
            Assert.Empty(Bubbles());
            Assert.False(aiko.canLookAtPlayer);
            // Going to Knife moves the player away, so the player is put back at the same spot
            // after taking it.
            Do("goto Knife", "key E", "wait 1");
            Player.transform.position = new Vector3(-15, 0, -13);
            Do("wait 1.1");
            UILabel line = Assert.Single(Bubbles());
            Assert.Contains(line.text, aiko.GetComponent<NpcChatResponseList>().strangeResponses);
            // Strange lines are yellow, while lines that are only overheard are white.
            Assert.Equal(SpeechBubble.yellow, line.color);
            Assert.True(aiko.canLookAtPlayer && In(aiko, "NormalState"));
            Do("wait 3");
            // After 3 more seconds there is still one bubble, so the strange line is not repeated.
            Assert.Single(Bubbles());
            Player.transform.position = Vector3.zero;
            Do("wait 2.2");
            // 2.2 seconds after the player leaves for the origin, Aiko stops looking at the
            // player.
            Assert.False(aiko.canLookAtPlayer);
        }
    }
}
