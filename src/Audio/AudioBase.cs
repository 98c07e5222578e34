/*
 * Base for sound components that play through an AudioSource on the same object. It caches the
 * source's starting pitch and can play once on wake.
 */
using UnityEngine;

namespace ColorCrunch.Audio
{
    public abstract class AudioBase : MonoBehaviour
    {
        public bool PlayOnAwake;

        protected AudioSource Source;
        protected float OriginalPitch;

        void Awake()
        {
            Source = GetComponent<AudioSource>();
            // Cached so subclasses can set pitch relative to the starting value instead of
            // compounding earlier changes.
            OriginalPitch = Source.pitch;

            if (PlayOnAwake)
            {
                Play();
            }
        }

        public abstract void Play();
    }
}
