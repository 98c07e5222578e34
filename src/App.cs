using ColorCrunch.Audio;
using ColorCrunch.Utils;
using UnityEngine;

namespace ColorCrunch
{
    /// <summary>
    /// Lives across scenes and holds what they share: music, sound, the scene transition, the round
    /// type chosen in the menu, and the rating answer.
    /// </summary>
    public class App : MonoBehaviour
    {
        public enum GameType { NORMAL, BOOSTED }
        public enum BoostType { MORE_TIME, FEWER_TILE_TYPES, BIGGER_GRID }
        public enum RatingType { RATED, LATER, NEVER }

        const string RATING_KEY = "rating";

        public static App Instance;

        public MusicPlayer Music;
        public SoundPlayer Sound;
        public SceneTransitionAnimator SceneTransitionAnimator;

        [HideInInspector]
        public GameType GameTypeValue;
        [HideInInspector]
        public BoostType BoostTypeValue;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            // A new install defaults to sound on, as MusicPlayer does for music.
            if (!PlayerPrefs.HasKey("sound"))
            {
                Extensions.SetPrefsBool("sound", true);
            }

            // "Later" holds only until the game is next started.
            if (PlayerPrefs.GetInt(RATING_KEY, -1) == (int)RatingType.LATER)
            {
                PlayerPrefs.DeleteKey(RATING_KEY);
            }
        }

        public void SetRating(RatingType rating)
        {
            PlayerPrefs.SetInt(RATING_KEY, (int)rating);
        }

        public bool ShouldShowRating()
        {
            return !PlayerPrefs.HasKey(RATING_KEY);
        }
    }
}
