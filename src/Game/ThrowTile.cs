using UnityEngine;

namespace ColorCrunch.Game
{
    /// <summary>
    /// Launches a spawned tile copy with a random velocity in the configured ranges, once when it
    /// wakes.
    /// </summary>
    public class ThrowTile : MonoBehaviour
    {
        public float MinX;
        public float MaxX;
        public float MinY;
        public float MaxY;

        void Awake()
        {
            // Needs a Rigidbody2D on the same object.
            GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(MinX, MaxX), Random.Range(MinY, MaxY));
        }
    }
}
