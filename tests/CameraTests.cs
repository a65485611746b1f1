/*
 * Drives the camera rig with the device's text commands. The main camera follows the player's
 * CameraAnchor child at a range of about 6 and turns round it when dragged. While a dialog runs it
 * sits at the talk anchor with FancyCamera off. A wall placed behind the player pulls it in, as it
 * does the object named CollisionCamera.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CameraTests : GameTest
    {
        static Transform Cam => Camera.main.transform;
        static Transform Head => Player.transform.Find("CameraAnchor");
        /// <summary>
        /// Range is the straight-line distance between the main camera and the player's head
        /// anchor.
        /// </summary>
        static float Range => Vector3.Distance(Cam.position, Head.position);
        static Vector3 Collision => GameObject.Find("CollisionCamera").transform.position;

        /// <summary>
        /// Passes when the transform's forward points within one degree of the given point.
        /// </summary>
        static void AssertLooksAt(Transform t, Vector3 at) => Assert.InRange(Vector3.Angle(t.forward, at - t.position), 0, 1);

        [Fact]
        public void Cameras_FollowWithin4To6DragTurnsThePivotDialogPlace()
        {
            StartChapter();
            Assert.Equal(new Vector3(0, 2.5f, -5), Cam.position);
            Assert.Equal(new Vector3(0, 1.6f, -3), Collision);
            Do("goto Bat", "wait 0.1");
            Assert.Equal(6, Range, 2);
            AssertLooksAt(Cam, Head.position);
            // Away from the world's origin a drag turns the camera round the player's head.
            Vector3 before = Cam.position - Head.position;
            Do("drag 100 0");
            Vector3 after = Cam.position - Head.position;
            // The turn is the drag divided by Screen.width * 0.005. With a width of 1280 that is
            // 100 / 6.4 = 15.625 degrees, measured on the offsets with y dropped, to within one
            // degree.
            Assert.Equal(100 / (Screen.width * 0.005f), Vector3.Angle(new Vector3(before.x, 0, before.z), new Vector3(after.x, 0, after.z)), 1);
            Assert.True(Vector3.Cross(before, after).y > 0);
            Transform players = GameObject.Find("PlayersCamera").transform;
            AssertLooksAt(players, Player.transform.position + Vector3.up * 1.6f);

            Do("goto Taro", "key E", "drag 100 0");
            Transform talk = GameObject.Find("CameraAnchorTalk").transform;
            Assert.Equal(talk.position, Cam.position);
            Assert.Equal(3, Range, 1);
            Assert.False(Cam.GetComponent<FancyCamera>().enabled);
            Do("wait 5.2");
            Assert.True(Cam.GetComponent<FancyCamera>().enabled);
            Assert.Equal(6, Range, 2);
        }

        [Fact]
        public void Cameras_ObstaclesPullTheCamerasIn()
        {
            StartChapter();
            // The unit box spans z from -2.5 to -1.5, so the collision camera stops at its near
            // face, z -1.5.
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.transform.position = new Vector3(0, 1.8f, -2);
            Do("wait 0.1");
            Assert.InRange(Range, 1.5f, 1.6f);
            Assert.Equal(new Vector3(0, 1.6f, -1.5f), Collision);
            Object.Destroy(wall.gameObject);
            Do("wait 0.1");
            Assert.InRange(Range, 4, 6);
            Assert.Equal(new Vector3(0, 1.6f, -3), Collision);
        }
    }
}
