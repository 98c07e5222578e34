/*
 * Checks SoundPlayer's pitches and its sound preference, and the music's mute preference and
 * low-pass cutoff as rounds end and resume. Each test gets a fresh round from RoundTest. Playing
 * only reports sources started since the last frame began, so steps with Listen or Do separate one
 * check from the next.
 */
using ColorCrunch.Audio;
using ColorCrunch.Utils;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ColorCrunch.Tests
{
    /// <summary>
    /// Jobs 10 and 11: sound effects and music.
    /// </summary>
    public class AudioTests : RoundTest
    {
        [Fact]
        public void EachKindOfSoundPlaysItsWayUnlessSoundIsOff()
        {
            var sound = App.Instance.Sound;
            sound.Play(SoundPlayer.SoundType.CLOCK_TICK);
            Assert.Equal(new[] { "CLOCK_TICK" }, Playing());
            Assert.Equal(1f, Source(sound.ClockTick).pitch);

            // Twenty plays of the small burst must all stay within 0.9 to 1.1, and they must not
            // all share one pitch.
            var pitches = Enumerable.Range(0, 20).Select(i =>
            {
                sound.Play(SoundPlayer.SoundType.BURST_SET_SMALL);
                return Source(sound.BurstSetSmall).pitch;
            }).ToList();
            Assert.All(pitches, p => Assert.InRange(p, 0.9f, 1.1f));
            Assert.True(pitches.Distinct().Count() > 1);

            var rising = new List<float>();
            // Each play 0.1 s after the last raises the pitch above the one before, starting above
            // 1.
            for (var i = 0; i < 3; i++)
            {
                sound.Play(SoundPlayer.SoundType.PLACE_TILE);
                rising.Add(Source(sound.PlaceTile).pitch);
                Listen(0.1f);
            }
            Assert.True(rising[0] > 1f && rising[1] > rising[0] && rising[2] > rising[1]);
            // After 2 s with no play, the pitch drops back to the first value.
            Listen(2f);
            sound.Play(SoundPlayer.SoundType.PLACE_TILE);
            Assert.Equal(rising[0], Source(sound.PlaceTile).pitch);

            Extensions.SetPrefsBool("sound", false);
            // The frame step clears the plays above, so an empty Playing list shows that the muted
            // play did not start.
            Listen(0.1f);
            sound.Play(SoundPlayer.SoundType.PLACE_TILE);
            Assert.Empty(Playing());
        }

        [Fact]
        public void MusicFollowsItsPreferenceAndFadesWithTheEndOverlay()
        {
            Assert.False(App.Instance.Music.Source.mute);
            Extensions.SetPrefsBool("music", false);
            // Changing the preference alone does not mute the music; MusicToggled applies it, and
            // the mute survives Begin because preferences are kept.
            App.Instance.Music.MusicToggled();
            Assert.True(App.Instance.Music.Source.mute);
            Begin();
            Assert.True(App.Instance.Music.Source.mute);

            App.Instance.SetRating(App.RatingType.NEVER);
            Do("wait 62");
            // With no rating prompt, the ended round has lowered the cutoff to 1000; after the R
            // key it is back at 22000 within 1.2 s.
            Assert.Equal(1000f, Cutoff);
            Do("key R");
            Do("wait 1.2");
            Assert.Equal(22000f, Cutoff);

            // Saved while the slower fade out still runs: the fade in has the last word.
            App.Instance.Music.FadeOutTime = 2f;
            Do("wait 59.5");
            Do("click saveme");
            Do("wait 2");
            Assert.Equal(22000f, Cutoff);
        }
    }
}
