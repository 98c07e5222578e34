/*
 * Drives rounds through the RoundTest helpers to check boosted rounds, the R reload transition,
 * the J and K time-scale keys and the background sprite, each by feeding taps, keys or simulated
 * time and then reading tile, controller and clock state.
 */
using ColorCrunch.Example;
using ColorCrunch.Game;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ColorCrunch.Tests
{
    /// <summary>
    /// Jobs 8, 9 and 12: boosted rounds, scene transitions and keys, and the background.
    /// </summary>
    public class SceneTests : RoundTest
    {
        [Fact]
        public void EachBoostChangesTheRoundAndItWaitsForTheExplainer()
        {
            Begin("boosted", "FEWER_TILE_TYPES");
            Assert.Equal(Controller.TileViews.Take(3), Controller.TileViewsInUse);
            Begin("boosted", "BIGGER_GRID");
            Assert.Equal((6, 36 - 5), (Controller.GridSizeInUse, Tiles.Length));

            Begin("boosted", "MORE_TIME");
            var explainer = Find<BoostExplainer>();
            Assert.Equal("MORE TIME!\nYOU START WITH 90 SECONDS", explainer.Text.text);
            Tap(0, 0);
            Do("wait 10");
            // While the explainer is open, the tap places nothing (-1) and the clock stays at
            // zero.
            Assert.Equal((-1, 0f), (ColourAt(0, 0), Clock));
            explainer.ContinueButton.Click();
            Assert.Contains("MENU_OPTION", Playing());
            Assert.Null(Find<BoostExplainer>());
            Do("wait 9");
            // Nine seconds of the 90-second round puts the clock near 0.1.
            Assert.InRange(Clock, 0.09f, 0.11f);
            Tap(0, 0);
            Assert.NotEqual(-1, ColourAt(0, 0));
        }

        [Fact]
        public void RReloadsTheRoundBehindATransitionThatTapsAndTheClockWaitFor()
        {
            Tap(0, 4);
            var round = Controller;
            Input.PressKey(KeyCode.R);
            Engine.Step(0.1f);
            Assert.Contains("SHUTTER_CLOSE", Playing());
            // The shutter sound plays within 0.1 seconds, and by 0.6 seconds a new controller with
            // empty tiles replaces the old one, dropping the earlier tap.
            Engine.Step(0.5f);
            Assert.NotSame(round, Controller);
            Assert.All(Tiles, t => Assert.True(t.IsEmpty));

            var tile = Tiles[0];
            Input.Press(tile.transform.position);
            // Even after ten seconds, the press leaves the tile empty and the clock has not moved.
            Engine.Step(10f);
            Assert.True(tile.IsEmpty);
            Do("wait 0.1");
            Assert.InRange(Clock, 0f, 0.01f);
        }

        [Fact]
        public void JAndKStepTheTimeScale()
        {
            Do("key J");
            Assert.Equal(0.9f, Time.timeScale, 4);
            // The fixed step scales with the time scale: 0.02 × 0.9 = 0.018.
            Assert.Equal(0.018f, Time.fixedDeltaTime, 4);
            Do("key K");
            Do("key K");
            // Each K press raises the scale by 0.1, from 0.9 to 1.1.
            Assert.Equal(1.1f, Time.timeScale, 4);
        }

        [Fact]
        public void TheBackgroundIsOneOfItsSprites()
        {
            var selector = Find<RandomBackgroundSelector>();
            Assert.Contains(selector.GetComponent<SpriteRenderer>().sprite, selector.Backgrounds);
        }
    }
}
