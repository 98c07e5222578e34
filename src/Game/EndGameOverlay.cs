using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace ColorCrunch.Game
{
    /// <summary>
    /// End-of-round screen; the save-me button shows a rewarded ad, and a finished ad resumes the
    /// round.
    /// </summary>
    public class EndGameOverlay : MonoBehaviour
    {
        public Button SaveMeButton;
        public Text SaveMeButtonText;
        public GameController Controller;

        void Awake()
        {
            SaveMeButton.onClick.AddListener(ShowRewardedAd);
        }

        void OnEnable()
        {
            App.Instance.Music.FadeOut();
        }

        void ShowRewardedAd()
        {
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = AdFinished });
        }

        void AdFinished(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                Controller.SaveMe();
            }
        }
    }
}
