/*
 * Plays its sound unchanged each time.
 */
using UnityEngine;

namespace ColorCrunch.Audio
{
    public class NormalAudio : AudioBase
    {
        public override void Play()
        {
            Source.Play();
        }
    }
}
