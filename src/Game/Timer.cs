/*
 * Round countdown drawn as a filling clock hand whose colour shifts from start to end. It ticks
 * each second near the end and notifies the controller once when time runs out. It pauses while an
 * ad shows or a scene transition runs. SaveMe adds time back and re-arms the notification.
 */
using ColorCrunch.Audio;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace ColorCrunch.Game
{
    public class Timer : MonoBehaviour
    {
        const string TIME_FORMAT = "{0:F2}";

        public GameController Controller;
        public Image ClockHand;
        public Color StartColour;
        public Color EndColour;
        public float StartSeconds;
        public float BoostedStartSeconds;
        public float ClockTickSeconds;
        [HideInInspector]
        public float StartSecondsInUse;
        
        float currentSeconds;
        float previousSeconds;
        /// <summary>
        /// Full length of this round: BoostedStartSeconds under the MORE_TIME boost, StartSeconds
        /// otherwise.
        /// </summary>
        float startSecondsInUse;
        bool hasNotifiedFinished;

        void Awake()
        {
            var isMoreTimeBoost = App.Instance.GameTypeValue == App.GameType.BOOSTED && App.Instance.BoostTypeValue == App.BoostType.MORE_TIME;
            startSecondsInUse = isMoreTimeBoost ? BoostedStartSeconds : StartSeconds;
            currentSeconds = startSecondsInUse;
        }

        void Update()
        {
            if (Advertisement.isShowing)
            {
                return;
            }

            if (App.Instance.SceneTransitionAnimator.IsInTransition)
            {
                return;
            }

            // Once the end has been reported, Update stops, so TimerFinished is called only once
            // per run-out.
            if (currentSeconds <= 0f && hasNotifiedFinished)
            {
                return;
            }

            // Fraction elapsed, computed before this frame's decrement. Example: 60 s with 45 left
            // gives 0.25.
            var t = (startSecondsInUse - currentSeconds) / startSecondsInUse;

            currentSeconds -= Time.deltaTime;

            ClockHand.fillAmount = t;
            ClockHand.color = Color.Lerp(StartColour, EndColour, t);

            if (currentSeconds < previousSeconds)
            {
                // Ticks when crossing a whole second within the last ClockTickSeconds. Example:
                // 3.02 to 2.98 changes the floor from 3 to 2.
                if (currentSeconds <= ClockTickSeconds)
                {
                    if (Mathf.Floor(currentSeconds) != Mathf.Floor(previousSeconds))
                    {
                        App.Instance.Sound.Play(SoundPlayer.SoundType.CLOCK_TICK);
                    }
                }
            }

            if (currentSeconds <= 0f)
            {
                Controller.TimerFinished();
                hasNotifiedFinished = true;
                ClockHand.fillAmount = 1f;
            }

            previousSeconds = currentSeconds;
        }

        public void SaveMe(int saveTime)
        {
            hasNotifiedFinished = false;
            // Capped at the round's full length. Example: -0.01 plus 10 gives 9.99.
            currentSeconds = Mathf.Clamp(currentSeconds + saveTime, 0f, startSecondsInUse);
        }
    }
}
