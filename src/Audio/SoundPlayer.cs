/*
 * Plays the sounds set up for a game event, but only while the "sound" preference is on. A caller
 * passes a SoundType to Play, which picks the list of AudioBase entries for that event and calls
 * Play on each one, so one event can start several sounds at once. The lists are public fields
 * that Unity can fill from the Inspector; nothing in this class fills them.
 */
using ColorCrunch.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace ColorCrunch.Audio
{
    public class SoundPlayer : MonoBehaviour 
    {
        /// <summary>
        /// Each value selects exactly one of the lists below in Play. A new value needs both a new
        /// list and a new case, because Play has no default case and would do nothing for it.
        /// </summary>
        public enum SoundType
        {
             PLAY_GAME,
             PLACE_TILE,
             BURST_SET_SMALL,
             BURST_SET_MEDIUM,
             BURST_SET_LARGE,
             FILL_GRID,
             CLOCK_TICK,
             THUMP,
             SHUTTER_OPEN,
             SHUTTER_CLOSE,
             NEW_HIGH_SCORE,
             END_GAME_PARTICLES,
             GAME_OVER,
             BOO,
             MENU_OPTION
        }

        /// <summary>
        /// All entries in a list are started together, in list order. An empty list plays nothing,
        /// and a list left null makes ForEach in Play throw.
        /// </summary>
        public List<AudioBase> PlayGame;
        public List<AudioBase> PlaceTile;
        public List<AudioBase> BurstSetSmall;
        public List<AudioBase> BurstSetMedium;
        public List<AudioBase> BurstSetLarge;
        public List<AudioBase> FillGrid;
        public List<AudioBase> ClockTick;
        public List<AudioBase> Thump;
        public List<AudioBase> ShutterOpen;
        public List<AudioBase> ShutterClose;
        public List<AudioBase> NewHighScore;
        public List<AudioBase> EndGameParticles;
        public List<AudioBase> GameOver;
        public List<AudioBase> Boo;
        public List<AudioBase> MenuOption;

        #region PUBLIC METHODS

        public void Play(SoundType t)
        {
            // Don't play sound if we've disabled it
            if(!Extensions.GetPrefsBool("sound"))
            {
                return;
            }

            // Values with no case here fall through without playing anything or raising an error.
            switch(t)
            {
                case SoundType.PLAY_GAME:
                    PlayGame.ForEach(s => s.Play());
                    break;
                case SoundType.PLACE_TILE:
                    PlaceTile.ForEach(s => s.Play());
                    break;
                case SoundType.BURST_SET_SMALL:
                    BurstSetSmall.ForEach(s => s.Play());
                    break;
                case SoundType.BURST_SET_MEDIUM:
                    BurstSetMedium.ForEach(s => s.Play());
                    break;
                case SoundType.BURST_SET_LARGE:
                    BurstSetLarge.ForEach(s => s.Play());
                    break;
                case SoundType.FILL_GRID:
                    FillGrid.ForEach(s => s.Play());
                    break;
                case SoundType.CLOCK_TICK:
                    ClockTick.ForEach(s => s.Play());
                    break;
                case SoundType.THUMP:
                    Thump.ForEach(s => s.Play());
                    break;
                case SoundType.SHUTTER_OPEN:
                    ShutterOpen.ForEach(s => s.Play());
                    break;
                case SoundType.SHUTTER_CLOSE:
                    ShutterClose.ForEach(s => s.Play());
                    break;
                case SoundType.NEW_HIGH_SCORE:
                    NewHighScore.ForEach(s => s.Play());
                    break;
                case SoundType.END_GAME_PARTICLES:
                    EndGameParticles.ForEach(s => s.Play());
                    break;
                case SoundType.GAME_OVER:
                    GameOver.ForEach(s => s.Play());
                    break;
                case SoundType.BOO:
                    Boo.ForEach(s => s.Play());
                    break;
                case SoundType.MENU_OPTION:
                    MenuOption.ForEach(s => s.Play());
                    break;
            }
        }

        #endregion PUBLIC METHODS
    }
}
