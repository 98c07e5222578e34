/*
 * Each play starts the audio source at a pitch randomly shifted from its base pitch.
 */
using UnityEngine;

namespace ColorCrunch.Audio
{
    public class RandomPitchAudio : AudioBase
    {
        public float PitchVariation = 0.1f;

        public override void Play()
        {
            // For example, base 1 and variation 0.1 give a pitch from 0.9 to 1.1.
            Source.pitch = OriginalPitch + Random.Range(-PitchVariation, PitchVariation);
            Source.Play();
        }
    }
}
