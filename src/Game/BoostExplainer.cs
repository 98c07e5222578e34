/*
 * Shows a line describing the round's boost; on Continue it plays a sound, hides itself and calls
 * the controller's EndBoostExplanation. Init must run before the button is clicked, since it
 * stores the controller and adds the listener.
 */
using ColorCrunch.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace ColorCrunch.Game
{
    /// <summary>
    /// Tells the player what the round's boost does; the round waits until it is dismissed.
    /// </summary>
    public class BoostExplainer : MonoBehaviour
    {
        public Text Text;
        public Button ContinueButton;

        GameController controller;

        public void Init(GameController gameController, App.BoostType boostType)
        {
            controller = gameController;

            switch (boostType)
            {
                case App.BoostType.MORE_TIME:
                    // With BoostedStartSeconds at 90, this reads MORE TIME! and, on a second line,
                    // YOU START WITH 90 SECONDS.
                    Text.text = $"MORE TIME!\nYOU START WITH {gameController.Timer.BoostedStartSeconds} SECONDS";
                    break;
                case App.BoostType.FEWER_TILE_TYPES:
                    Text.text = "FEWER COLOURS!\nONE COLOUR LESS TO MATCH";
                    break;
                case App.BoostType.BIGGER_GRID:
                    Text.text = "BIGGER GRID!\nAN EXTRA ROW AND COLUMN";
                    break;
            }

            ContinueButton.onClick.AddListener(Continue);
        }

        void Continue()
        {
            App.Instance.Sound.Play(SoundPlayer.SoundType.MENU_OPTION);
            // Deactivated before the controller is told, so FindObjectOfType no longer finds this
            // screen during EndBoostExplanation.
            gameObject.SetActive(false);
            controller.EndBoostExplanation();
        }
    }
}
