/*
 * Write-only properties that GameController sets to refresh the lives and stars labels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Dordevel
{
    public class GameUI : MonoBehaviour
    {
        public Text LivesText;
        public Text StarsText;
        public Blinker starBlinker;

        public int lives
        {
            set
            {
                // With ads removed, lives are held at 100, so the counter is left blank.
                if (!GameController.instance.player.persistent.adsRemoved)
                    LivesText.text = "X " + value.ToString();
                else
                    LivesText.text = "";
            }
        }
        public int stars
        {
            set
            {
                StarsText.text = "X " + value.ToString();
                // Blinks on every set, including the reset to 0 at the start of each level.
                starBlinker.Blink();
            }
        }
    }

}
