using UnityEngine;

namespace ColorCrunch.Game
{
    /// <summary>
    /// The burst visual: particles in the burst tile's colour, removed once they have played.
    /// </summary>
    public class BurstParticles : MonoBehaviour
    {
        public ParticleSystem Particles;
        public float Lifetime;

        void Awake()
        {
            Destroy(gameObject, Lifetime);
        }

        public void SetColour(Color colour)
        {
            var main = Particles.main;
            main.startColor = colour;
        }
    }
}
