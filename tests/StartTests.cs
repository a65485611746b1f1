/*
 * Checks the main screen before any chapter starts. Four buttons are disabled and drawn at half
 * alpha, and after about two seconds the background tween moves on to a new target, starting from
 * its previous one, while the background and girl tweens stay enabled.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void Start_DimsTheUnreadyButtonsAndShakesTheBackground()
        {
            MainScreen main = Find<MainScreen>("MainScreen");
            foreach (UIButton button in new[] { main.continueButton, main.achievementsButton, main.customizeButton, main.settingsButton }) {
                Assert.False(button.enabled);
                Assert.Equal(0.5f, button.GetComponent<UISprite>().alpha);
            }
            Vector3 firstStep = main.background.to;
            Do("wait 2.1");
            Assert.NotEqual(firstStep, main.background.to);
            Assert.Equal(firstStep, main.background.from);
            Assert.True(main.background.enabled && main.girl.enabled);
        }
    }
}
