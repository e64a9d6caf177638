/*
 * Fills the score label with the player's current score read through GameController, and EndScore
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dordevel
{
    public class ScoreWindowController : MonoBehaviour
    {
        public Text scoreText;

        public void ShowScore()
        {
            scoreText.text = GameController.instance.player.gameStats.score.Value.ToString();
        }

        public void EndScore()
        {
            scoreText.text = "";
        }
    }
}
