/*
 * Picks one background sprite at random from a list when the object wakes. It shows that sprite on
 * its own SpriteRenderer.
 */
using ColorCrunch.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace ColorCrunch.Game
{
    public class RandomBackgroundSelector : MonoBehaviour
    {
        public List<Sprite> Backgrounds;

        SpriteRenderer spriteRenderer;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = Backgrounds.GetRandomElement();
        }
    }
}
