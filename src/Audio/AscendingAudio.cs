/*
 * Raises the playback pitch the more often the sound has been played recently. Each play adds time
 * to a counter that drains every frame, and the pitch offset scales with how full that counter is.
 */
using UnityEngine;

namespace ColorCrunch.Audio
{
    public class AscendingAudio : AudioBase
    {
        public float MaxPitchModifier;
        public float TimePerPlay;
        public float MaxTime;

        /// <summary>
        /// Offset grows linearly to MaxPitchModifier. Example: MaxTime 2, MaxPitchModifier 1,
        /// currentTime 1.5 gives +0.75.
        /// </summary>
        float currentPitch => (currentTime / MaxTime) * MaxPitchModifier;
        float currentTime;

        void Update()
        {
            // Drains by frame time, clamped to the range 0 to MaxTime.
            currentTime = Mathf.Clamp(currentTime - Time.deltaTime, 0f, MaxTime);
        }

        public override void Play()
        {
            // Not clamped here, so a burst of plays can push past MaxTime until the next Update.
            currentTime += TimePerPlay;
            // A zero modifier keeps the original pitch.
            Source.pitch = MaxPitchModifier == 0f ? OriginalPitch : OriginalPitch + currentPitch;
            Source.Play();
        }
    }
}
