using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ColorCrunch.Utils
{
    /// <summary>
    /// Helpers shared by the scripts: bool preferences, score text and random picks.
    /// </summary>
    public static class Extensions
    {
        public static void SetPrefsBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static bool GetPrefsBool(string key)
        {
            return PlayerPrefs.GetInt(key) == 1;
        }

        /// <summary>
        /// Thousands are separated by commas whatever the machine's culture: 12345 gives "12,345".
        /// </summary>
        public static string ScoreToString(int score)
        {
            return score.ToString("N0", CultureInfo.InvariantCulture);
        }

        public static T GetRandomElement<T>(this List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
