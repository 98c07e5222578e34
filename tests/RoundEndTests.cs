/*
 * Plays rounds to and past their end and checks the clock, the ticks, the end bursts, the rating
 * prompt and the save-me ad. SetRating(NEVER) stops the prompt from coming before the end overlay.
 * Clock is the hand's fill, half after 30 s, so the round lasts 60 s.
 */
using ColorCrunch.Game;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace ColorCrunch.Tests
{
    /// <summary>
    /// Jobs 5 to 7: the round timer, the end of a round, the rating prompt and save me.
    /// </summary>
    public class RoundEndTests : RoundTest
    {
        [Fact]
        public void TheClockRunsDownTicksAtTheEndAndEndsTheRoundOnce()
        {
            App.Instance.SetRating(App.RatingType.NEVER);
            // No tick comes before 54 s; the last 7 s hold six ticks and a single game over.
            Assert.DoesNotContain("CLOCK_TICK", Listen(30f));
            Assert.InRange(Clock, 0.49f, 0.51f);
            Assert.Equal(Color.Lerp(Controller.Timer.StartColour, Controller.Timer.EndColour, Clock), Controller.Timer.ClockHand.color);
            Assert.DoesNotContain("CLOCK_TICK", Listen(24f));

            var heard = Listen(7f);
            Assert.Equal(6, heard.Count(s => s == "CLOCK_TICK"));
            Assert.Equal(1, heard.Count(s => s == "GAME_OVER"));
            // After the end, a tap places no tile.
            Tap(0, 0);
            Assert.Equal(-1, ColourAt(0, 0));
            Assert.Equal("SAVE ME!\nGET 10 MORE SECONDS", Find<EndGameOverlay>().SaveMeButtonText.text);
        }

        [Fact]
        public void TheClockStandsStillWhileAnAdShowsAndSaveMeKeepsToTheStartingTime()
        {
            Advertisement.Show("rewardedVideo", new ShowOptions());
            // While the ad shows, one 10 s step does not move the clock.
            Engine.Step(10f);
            Do("wait 0.1");
            Assert.InRange(Clock, 0f, 0.01f);

            Do("wait 5");
            // Saving gives back 10 s after only 5 have passed, yet the fill stops at zero, not
            // below.
            Controller.SaveMe();
            Do("wait 0.1");
            Assert.InRange(Clock, 0f, 0.01f);
        }

        [Fact]
        public void TheEndBurstsEachGroupOnceSmallestFirst()
        {
            Paint(Row(FreeRows[0], 0, 4).Concat(Row(FreeRows[1], 1, 3)).ToArray());
            Do("wait 59");
            // Groups of 3 and 4 burst smallest first: 3 × 10 plus 4 tiles at 10 × 1.5 = 15.
            Assert.Equal(new[] { "BURST_SET_SMALL", "BURST_SET_MEDIUM" }, Listen(3f).Where(s => s.StartsWith("BURST")));
            Assert.Equal(3 * 10 + 4 * 15, Controller.Score);
        }

        [Theory]
        [InlineData("rate", "MENU_OPTION", false)]
        [InlineData("later", "MENU_OPTION", true)]
        [InlineData("never", "BOO", false)]
        public void ARatingAnswerClosesThePromptForGoodOrUntilTheNextStart(string answer, string sound, bool askedAfterRestart)
        {
            Do("wait 61");
            var prompt = Find<RatingManager>();
            Assert.Null(Find<EndGameOverlay>());
            // The answer picks its button by the lowercase name of the button's object.
            new[] { prompt.RateButton, prompt.LaterButton, prompt.NeverButton }.First(b => b.gameObject.name.ToLower() == answer).Click();
            Assert.Contains(sound, Playing());
            Assert.NotNull(Find<EndGameOverlay>());
            Do("wait 2.1");
            Assert.Null(Find<RatingManager>());

            // After save me and a second end the prompt does not return; only "later" asks again
            // after Begin.
            Do("click saveme");
            Do("wait 11");
            Assert.Null(Find<RatingManager>());
            Assert.NotNull(Find<EndGameOverlay>());

            Begin();
            Do("wait 61");
            Assert.Equal(askedAfterRestart, Find<RatingManager>() != null);
        }

        [Fact]
        public void SaveMeNeedsAReadyAdAndAFinishedAdResumesTheRound()
        {
            App.Instance.SetRating(App.RatingType.NEVER);
            Do("wait 62");
            Assert.Equal(1000f, Cutoff);
            var overlay = Find<EndGameOverlay>();
            var button = overlay.SaveMeButton;
            Assert.True(button.enabled);
            Assert.Equal(new Color(1f, 1f, 1f), button.GetComponent<Image>().color);

            // The button shows ready until its next frame, but the ad fails.
            Advertisement.Ready = false;
            button.Click();
            Do("wait 0.1");
            Assert.True(overlay.gameObject.activeSelf);
            // The failed ad disables the button and greys it to half alpha, while the overlay
            // stays.
            Assert.False(button.enabled);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), button.GetComponent<Image>().color);

            Advertisement.Ready = true;
            Do("wait 0.1");
            Do("click saveme");
            Assert.False(overlay.gameObject.activeSelf);
            Assert.False(button.gameObject.activeSelf);
            Do("wait 1.2");
            // Save me winds the clock back 10 s to 50/60 ≈ 0.83, and the next 1.2 s bring it to
            // about 0.85.
            Assert.InRange(Clock, 0.85f, 0.87f);
            Assert.Equal(22000f, Cutoff);
        }
    }
}
