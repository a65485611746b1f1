/*
 * Checks the NPC daily routine: sitting at the talk bench with a hand item and talking in turn,
 * and moving on by schedule. It also covers overheard lines that show as timed bubbles, and the
 * NpcController calls for spawning, changing wear and going home. The tests steer the routine by
 * setting Game.timeSinceDayStart and an NPC's ElapsedUsingObjTime directly, then advance time with
 * Do so the schedule can react.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NpcTests : GameTest
    {
        [Fact]
        public void NpcRoutine_SitsWithItsItemTalksInTurnAndMovesOn()
        {
            StartChapter();
            var talks = new List<float>();
            NpcController[] bench = { Npc("Taro"), Npc("Yuki"), Npc("Kenji") };
            // The time of each talk event from the three bench NPCs is recorded so the gaps can be
            // checked.
            foreach (NpcController n in bench) n.OnNpcTalk += (t, g, c) => talks.Add(Time.time);
            Do("wait 12");
            foreach (NpcController n in bench) {
                Assert.True(n.anim.GetBool(Hash.SitDrink) && n.npcPrefabReferences.handItems[0].activeSelf);
                // Each bench NPC sits within 0.01 of one of the bench's patrolWayPoints.
                Assert.Contains(Find<UsableTalkBench>("Bench").patrolWayPoints, s => Vector3.Distance(s.transform.position, n.transform.position) < 0.01f);
            }
            NpcController aiko = Npc("Aiko");
            Assert.True(aiko.anim.GetBool(Hash.SitRead) && aiko.npcPrefabReferences.handItems[2].activeSelf);
            Assert.True(talks.Count >= 2);
            // Every talk by any of the three comes more than 3.2 seconds after the one before, so
            // they talk in turn.
            for (int i = 1; i < talks.Count; i++) Assert.True(talks[i] - talks[i - 1] > 3.2f);

            NpcController yuki = bench[1];
            Do("wait 12");
            // Moving the day to 150 makes the schedule send Yuki on, so she gets up and puts down
            // her drink.
            Game.timeSinceDayStart = 150;
            Do("wait 2");
            Assert.False(yuki.anim.GetBool(Hash.SitDrink) || yuki.npcPrefabReferences.handItems[0].activeSelf);
            Do("wait 17");
            Assert.True(yuki.anim.GetBool(Hash.SitRead) && yuki.npcPrefabReferences.handItems[2].activeSelf);
            // Yuki ends up reading at (-15, 0, -10), the same place where Aiko reads.
            Assert.True(Vector3.Distance(yuki.transform.position, new Vector3(-15, 0, -10)) < 0.01f);
        }

        [Fact]
        public void Schedule_MovesOnOnlyWhenTheTimeHasComeAndTheUseIsDone_StaysOnTheLast()
        {
            StartChapter();
            NpcController yuki = Npc("Yuki");
            // The time has come, but the use has just started, so Yuki stays on Bench.
            Game.timeSinceDayStart = 150;
            Do("wait 3");
            Assert.Equal("Bench", yuki.currenUsableObjectByNPC.name);
            Game.timeSinceDayStart = 100;
            // The use is done but the clock has gone back to 100, so she still stays.
            yuki.ElapsedUsingObjTime = 20;
            Do("wait 2");
            Assert.Equal("Bench", yuki.currenUsableObjectByNPC.name);
            Game.timeSinceDayStart = 150;
            // With both conditions met she moves to Library, and no errors are printed; Errors
            // returns "" when there are none.
            Assert.Equal("", Errors("wait 2.5"));
            Assert.Equal("Library", yuki.currenUsableObjectByNPC.name);
            // Library is the last entry, so even a finished use keeps her there.
            yuki.ElapsedUsingObjTime = 5000;
            Do("wait 2");
            Assert.Equal("Library", yuki.currenUsableObjectByNPC.name);
        }

        [Fact]
        public void Hearing_LineWithinHearingBecomesABubbleForFiveSeconds()
        {
            StartChapter();
            Do("wait 9");
            Assert.Empty(Bubbles());
            Do("goto Taro");
            // A line said on the way is not timed from its start: the next one is.
            List<UILabel> heardOnTheWay = Bubbles();
            UILabel line = null;
            // Polls every 0.02 seconds, up to 300 times or 6 seconds, for a new bubble.
            for (int i = 0; i < 300 && line == null; i++) {
                Do("wait 0.02");
                line = Bubbles().Find(l => !heardOnTheWay.Contains(l));
            }
            Assert.Contains(line.text, Npc("Taro").GetComponent<NpcChatResponseList>().responses);
            Assert.Equal(SpeechBubble.white, line.color);
            Transform bubble = line.transform.parent;
            // The bubble sits exactly 2 above one of the bench NPCs.
            Assert.Contains(new[] { "Taro", "Yuki", "Kenji" }, n => bubble.position == Npc(n).transform.position + Vector3.up * 2);
            Do("wait 4.9");
            Assert.True(bubble != null);
            Do("wait 0.2");
            // The bubble is still there at 4.9 seconds and destroyed by 5.1.
            Assert.True(bubble == null);
            // From Knife the player is out of hearing, so no bubble shows in 9 seconds.
            Do("goto Knife", "wait 9");
            Assert.Empty(Bubbles());
        }

        [Fact]
        public void NpcCalls_SpawnNpcChangeWearGoHome()
        {
            StartChapter();
            NpcController.SpawnNpc(new NpcMeta { name = "Hana", tag = "NPC", wear = 1, x = 10, z = 5,
                usableObjectAndTimeMeta = new[] { new UsableObjectAndTimeMeta { usableObject = "Bench", usingTime = 100 } } });
            NpcController hana = Npc("Hana");
            Assert.Equal("NPC", hana.tag);
            Assert.Equal(new Vector3(10, 0, 5), hana.transform.position);
            // wear = 1 turns on characterWear[1].
            Assert.True(hana.characterWear[1].activeSelf);
            Do("wait 5");
            UsableTalkBench bench = Find<UsableTalkBench>("Bench");
            Assert.True(bench.IsStartedForNPC(hana) && hana.anim.GetBool(Hash.SitDrink));
            hana.ChangeWear(NpcController.WearTypes.teacher);
            // Teacher wear turns on only index 4 and stores 4 in npcMeta.wear.
            Assert.Equal(new[] { false, false, false, false, true }, Array.ConvertAll(hana.characterWear, w => w.activeSelf));
            Assert.Equal(4, hana.npcMeta.wear);
            hana.GoHome();
            Do("wait 0.1");
            // GoHome destroys Hana, so the Unity null check is true, while other NPCs remain and
            // the bench no longer holds her.
            Assert.True(hana == null && Npc("Kenji") != null);
            Assert.False(bench.IsStartedForNPC(hana));
        }
    }
}
