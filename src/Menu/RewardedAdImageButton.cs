/*
 * Checks every frame whether a rewarded video ad is ready, enabling the linked button and tinting
 * this object's image to match.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace ColorCrunch.Menu
{
    public class RewardedAdImageButton : MonoBehaviour
    {
        public Color Enabled;
        public Color Disabled;
        public Button Button;

        Image image;
        private void Awake()
        {
            image = GetComponent<Image>();
        }
        private void Update()
        {
            bool ready = Advertisement.IsReady("rewardedVideo");
            // Button is optional; without it, only the image tint changes.
            if (Button != null)
                Button.enabled = ready;
            image.color = ready ? Enabled : Disabled;
        }


    }
}
