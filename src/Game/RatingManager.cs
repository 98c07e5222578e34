using ColorCrunch.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace ColorCrunch.Game
{
    /// <summary>
    /// Rating prompt shown at game end. Each button records a choice with App, then hands control
    /// back to the GameController. The controller animates this dialog out and shows the end
    /// overlay.
    /// </summary>
    public class RatingManager : MonoBehaviour
    {
        public Button RateButton;
        public Button LaterButton;
        public Button NeverButton;
        public Animator Animator;

        [HideInInspector]
        public GameController Controller;

        void Awake()
        {
            RateButton.onClick.AddListener(Rate);
            LaterButton.onClick.AddListener(Later);
            NeverButton.onClick.AddListener(Never);

            // A sound plays on appearance.
            App.Instance.Sound.Play(SoundPlayer.SoundType.THUMP);
        }

        void Rate()
        {
            App.Instance.Sound.Play(SoundPlayer.SoundType.MENU_OPTION);
            App.Instance.SetRating(App.RatingType.RATED);
            Controller.EndRatingDialog();
        }

        void Later()
        {
            App.Instance.Sound.Play(SoundPlayer.SoundType.MENU_OPTION);
            App.Instance.SetRating(App.RatingType.LATER);
            Controller.EndRatingDialog();
        }

        void Never()
        {
            // The Never choice plays a different sound from the other two.
            App.Instance.Sound.Play(SoundPlayer.SoundType.BOO);
            App.Instance.SetRating(App.RatingType.NEVER);
            Controller.EndRatingDialog();
        }

        public void AnimateOut()
        {
            Animator.SetTrigger("overlay_out");
            // The delay gives the out animation time to play before removal.
            Destroy(gameObject, 2f);
        }
    }
}
