using ColorCrunch.Audio;
using ColorCrunch.Example;
using ColorCrunch.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's state is global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ColorCrunch.Tests
{
    /// <summary>
    /// Each test starts a round from a new install, as the start does, and plays it with commands
    /// and frames. The stand-in replays the same random sequence after each reset.
    /// </summary>
    public abstract class RoundTest
    {
        protected RoundTest()
        {
            PlayerPrefs.DeleteAll();
            Begin();
        }

        protected static GameController Controller => Find<GameController>();
        protected static Tile[] Tiles => Program.Grid().Cast<Tile>().Where(t => t != null).ToArray();
        protected static List<Tile> Queue => Program.Tiles(Controller.QueuedContainer);
        protected static float Clock => Controller.Timer.ClockHand.fillAmount;
        protected static float Cutoff => App.Instance.Music.MusicFilter.cutoffFrequency;
        protected static int[] FreeRows => Enumerable.Range(0, 5).Where(r => Enumerable.Range(0, 5).All(c => Program.Grid()[c, r] != null)).ToArray();
        protected static (int, int, int)[] Checkerboard => Tiles.Select(t => (t.Column, t.Row, 1 + (t.Column + t.Row) % 2)).ToArray();

        /// <summary>
        /// Starts the game anew, keeping the preferences.
        /// </summary>
        protected static void Begin(params string[] args)
        {
            Engine.Reset();
            Assert.True(Program.Start(args));
        }

        protected static AudioSource Source(List<AudioBase> sounds) => sounds[0].GetComponent<AudioSource>();

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        protected static void Do(string command) => Assert.Null(Program.Run(command));

        protected static void Tap(int column, int row) => Do($"tap {column} {row}");

        protected static int ColourAt(int column, int row) => Program.Grid()[column, row].Index;

        /// <summary>
        /// Colours the given cells, the first entry for a cell winning, and empties the rest.
        /// </summary>
        protected static void Paint(params (int column, int row, int colour)[] cells)
        {
            foreach (var tile in Tiles)
            {
                tile.SetIndex(cells.Where(c => c.column == tile.Column && c.row == tile.Row).Select(c => c.colour).DefaultIfEmpty(-1).First());
            }
        }

        protected static (int, int, int)[] Row(int row, int colour, int count = 5) => Enumerable.Range(0, count).Select(c => (c, row, colour)).ToArray();

        /// <summary>
        /// Steps frames; the names of the sounds played, one entry a play.
        /// </summary>
        protected static List<string> Listen(float seconds)
        {
            var heard = new List<string>();
            for (var i = 0; i < Math.Round(seconds / Program.FRAME_SECONDS); i++)
            {
                Engine.Step(Program.FRAME_SECONDS);
                heard.AddRange(Playing());
            }
            return heard;
        }

        /// <summary>
        /// The sounds played in the last frame; each sound's object is named after its type.
        /// </summary>
        protected static List<string> Playing()
        {
            var sounds = App.Instance.Sound.transform;
            return Enumerable.Range(0, sounds.childCount).Select(sounds.GetChild).Where(s => s.GetComponent<AudioSource>().isPlaying).Select(s => s.gameObject.name).ToList();
        }
    }
}
