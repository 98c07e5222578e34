/*
 * Plays a scene change as one coroutine: set IsInTransition, close the shutter with its sound,
 * wait, load the scene, open the shutter with its sound, wait, and clear the flag. Sounds go
 * through App.Instance, so App must have woken first.
 */
using ColorCrunch.Audio;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ColorCrunch
{
    /// <summary>
    /// Closes the shutter, loads the scene behind it and opens it again; input and the timer wait
    /// while IsInTransition.
    /// </summary>
    public class SceneTransitionAnimator : MonoBehaviour
    {
        public Animator Animator;
        /// <summary>
        /// This is waited twice, so a whole transition lasts twice this in game time: 0.5 gives 1
        /// second.
        /// </summary>
        public float TransitionTime;

        public bool IsInTransition { get; private set; }

        public void AnimateTo(string sceneName)
        {
            StartCoroutine(DoTransition(sceneName));
        }

        IEnumerator DoTransition(string sceneName)
        {
            IsInTransition = true;
            Animator.SetTrigger("shutter_close");
            App.Instance.Sound.Play(SoundPlayer.SoundType.SHUTTER_CLOSE);
            // The shutter has this long to close before the scene is replaced.
            yield return new WaitForSeconds(TransitionTime);

            SceneManager.LoadScene(sceneName);
            Animator.SetTrigger("shutter_open");
            App.Instance.Sound.Play(SoundPlayer.SoundType.SHUTTER_OPEN);
            yield return new WaitForSeconds(TransitionTime);
            IsInTransition = false;
        }
    }
}
