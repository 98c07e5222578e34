/*
 * Plays the game's music through a low-pass filter and can fade the cutoff down to muffle it or
 * back up to restore it. Mute state follows a stored "music" preference, which defaults to on.
 */
using ColorCrunch.Utils;
using System.Collections;
using UnityEngine;

namespace ColorCrunch.Audio
{
	public class MusicPlayer : MonoBehaviour
	{
		public AudioSource Source;

		public AudioLowPassFilter MusicFilter;
		public float NormalFrequency;
		public float FadedFrequency;
		public float FadeInTime;
		public float FadeOutTime;

		void Awake()
		{
			MusicFilter.cutoffFrequency = NormalFrequency;

			// A first run has no stored value, so music starts enabled.
			if (!PlayerPrefs.HasKey("music"))
			{
				Extensions.SetPrefsBool("music", true);
			}

			Source.mute = !Extensions.GetPrefsBool("music");
		}

		/// <summary>
		/// Lowers the cutoff linearly from wherever it currently is. Example: 22000 down to 500
		/// over 1 s gives 11250 at 0.5 s. Unscaled time keeps the fade running when the time scale
		/// is changed.
		/// </summary>
		IEnumerator FadeOutMusic()
		{
			var timePassed = 0f;
			var original = MusicFilter.cutoffFrequency;
			var deltaCutoff = MusicFilter.cutoffFrequency - FadedFrequency;

			while (timePassed < FadeOutTime)
			{
				var t = timePassed / FadeOutTime;
				MusicFilter.cutoffFrequency = original - (t * deltaCutoff);
				timePassed += Time.unscaledDeltaTime;
				yield return null;
			}

			// Snaps to the exact target, because the loop exits before reaching t = 1.
			MusicFilter.cutoffFrequency = FadedFrequency;
		}

		/// <summary>
		/// Mirror of FadeOutMusic: it raises the cutoff linearly from its current value up to
		/// NormalFrequency.
		/// </summary>
		IEnumerator FadeInMusic()
		{
			var timePassed = 0f;
			var original = MusicFilter.cutoffFrequency;
			var deltaCutoff = NormalFrequency - MusicFilter.cutoffFrequency;

			while (timePassed < FadeInTime)
			{
				var t = timePassed / FadeInTime;
				MusicFilter.cutoffFrequency = original + (t * deltaCutoff);
				timePassed += Time.unscaledDeltaTime;
				yield return null;
			}

			MusicFilter.cutoffFrequency = NormalFrequency;
		}

		/// <summary>
		/// Re-reads the preference after something else has changed it.
		/// </summary>
		public void MusicToggled()
		{
			Source.mute = !Extensions.GetPrefsBool("music");
		}

		public void FadeOut()
		{
			// Only one fade runs at a time, or the older one would snap to its target last.
			StopAllCoroutines();
			StartCoroutine(FadeOutMusic());
		}

		public void FadeIn()
		{
			StopAllCoroutines();
			StartCoroutine(FadeInMusic());
		}
	}
}
