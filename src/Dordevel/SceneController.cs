/*
 * Shows the menu or the game screen and opens the settings, message and score windows by switching
 * their objects on and off, while currentScreen publishes which screen is up. At Start a click on
 * the popup layer is routed to GameController's settings toggle, so GameController.instance must
 * exist by then, and the menu is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Dordevel
{
    public enum Screens
    {
        menu,
        game
    }

    public class SceneController : MonoBehaviour
    {
        public GameObject menuScreen;
        public GameObject gameScreen;
        public GameObject settings;
        public GameObject message;
        public Text messageText;
        public GameObject scoreWindow;
        public PopupLayer popupLayer;

        public Slider musicSlider;
        public Slider sfxSlider;
        public GameUI game;
        public OpenCloseTween gameOverTween;
        public ScoreWindowController scoreWindowController;
        public ReactiveProperty<Screens> currentScreen = new ReactiveProperty<Screens>();

        void Start()
        {
            popupLayer.click.Subscribe(u => GameController.instance.ShowHideSettings());
            ShowScreen(Screens.menu);
        }

        public void ShowScreen(Screens s)
        {
            // Set before the screens switch. Subscribers hear only of changes, since setting the
            // same screen again publishes nothing.
            currentScreen.Value = s;
            menuScreen.SetActive(s == Screens.menu);
            gameScreen.SetActive(s == Screens.game);
        }

        public void ShowHideSettings()
        {
            settings.SetActive(!settings.activeSelf);
        }

        public void ShowMessage(string text)
        {
            messageText.text = text;
            message.SetActive(true);
        }

        public void HideMessage()
        {
            message.SetActive(false);
        }

        public void ShowScore()
        {
            scoreWindow.SetActive(true);
        }

        public void HideScore()
        {
            scoreWindow.SetActive(false);
        }
    }
}
