/*
 * Runs the game through the static instance: on Awake it loads the bundled static data and the
 * saved player, then starts Amplitude analytics, Play Games and a three-minute autosave. Play
 * flows from StartNewGame through a timed intro into StartLevel, which loads the scene numbered by
 * lastLevelNum. Each level's Player calls ConnectPlayer, whose subscriptions turn win, star and
 * lose events into level advances, star counts, lives and game over. Player data is written with
 * BinaryFormatter on pause, on quit and by the autosave, and reactive volume and lives values
 * drive the sliders, the audio and GameUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

/// <summary>
/// Value type of the GameData.strings table, deserialized along with it from the StaticData
/// resource.
/// </summary>
[Serializable]
public class LocalizedStrings
{
    public string string_id;
    public string string_ru;
    public string string_en;
}

[Serializable]
public class Achievement
{
    public int score;
    public string id;
}

/// <summary>
/// Static game content deserialized by ReadGameDataFromDisk; both collections start empty, so a
/// fresh instance has no null members.
/// </summary>
[Serializable]
public class GameData
{
    public SerializableDictionary<string, LocalizedStrings> strings = new SerializableDictionary<string, LocalizedStrings>();
    public List<Achievement> ach = new List<Achievement>();
}

/// <summary>
/// A Dictionary that XmlSerializer can handle, writing each pair as an item element that holds a
/// key element and a value element, under a root element named dictionary.
/// </summary>
[XmlRoot("dictionary")]
[Serializable]
public class SerializableDictionary<TKey, TValue>
: Dictionary<TKey, TValue>, IXmlSerializable
{
    #region constructors
    public SerializableDictionary()
    {
    }
    /// <summary>
    /// Deserialization constructor that Dictionary's ISerializable support requires; without it
    /// BinaryFormatter cannot rebuild GameData.strings.
    /// </summary>
    public SerializableDictionary( SerializationInfo info, StreamingContext context )
        : base( info, context )
    {
    }
    #endregion
    #region IXmlSerializable Members
    public XmlSchema GetSchema()
    {
        // No schema is supplied, which IXmlSerializable allows.
        return null;
    }

    public void ReadXml( System.Xml.XmlReader reader )
    {
        XmlSerializer keySerializer = new XmlSerializer( typeof( TKey ) );
        XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue ) );

        // An empty dictionary element has no end tag, so once the reader steps past it there is
        // nothing more to read.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if( wasEmpty )
            return;

        // Loops until the dictionary's end element; MoveToContent at the end of each pass skips
        // whitespace so that this check sees either the next item or the end.
        while( reader.NodeType != System.Xml.XmlNodeType.EndElement )
        {
            reader.ReadStartElement( "item" );

            reader.ReadStartElement( "key" );
            TKey key = (TKey)keySerializer.Deserialize( reader );
            reader.ReadEndElement();

            reader.ReadStartElement( "value" );
            TValue value = (TValue)valueSerializer.Deserialize( reader );
            reader.ReadEndElement();

            // Add throws on a repeated key, so duplicate items in the XML abort the read.
            this.Add( key, value );

            reader.ReadEndElement();
            reader.MoveToContent();
        }
        reader.ReadEndElement();
    }

    /// <summary>
    /// Writes only the items, because the calling XmlSerializer writes the enclosing element; items
    /// come out in the dictionary's enumeration order.
    /// </summary>
    public void WriteXml( System.Xml.XmlWriter writer )
    {
        XmlSerializer keySerializer = new XmlSerializer( typeof( TKey ) );
        XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue ) );

        foreach( TKey key in this.Keys )
        {
            writer.WriteStartElement( "item" );

            writer.WriteStartElement( "key" );
            keySerializer.Serialize( writer, key );
            writer.WriteEndElement();

            writer.WriteStartElement( "value" );
            TValue value = this[ key ];
            valueSerializer.Serialize( writer, value );
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
    #endregion
}

namespace Dordevel
{
    /// <summary>
    /// Owns the game-wide state; Awake sets instance, which the level objects read directly.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        public static GameController instance;
        public SceneController scene;
        public GooglePlayGames.PlayGamesPlatform gpgInstance;

        /// <summary>
        /// Set by Autentificate to the result of each Play Games sign-in attempt.
        /// </summary>
        public ReactiveProperty<bool> UserAuthenticated = new ReactiveProperty<bool> ();

        public GameData gameStatic;
        [HideInInspector]
        public PlayerData player;
        /// <summary>
        /// When set, Awake ignores any save file and starts from a fresh PlayerData.
        /// </summary>
        public bool newPlayer;
        public AudioController AudioControl;
        public AdsController adscontrol;
        public bool tutorial_playing;
        public bool tutorial_pausing;
        /// <summary>
        /// Forces PlayTutorial in Start even for a returning player.
        /// </summary>
        public bool PLAY_TUTOR;

        /// <summary>
        /// Each collector groups subscriptions so that a whole set can be dropped with
        /// DisconnectAll before it is rebuilt; playerConnections belongs to the current level's
        /// Player and playerDataConnections to the volume settings.
        /// </summary>
        ConnectionCollector connections = new ConnectionCollector();
        ConnectionCollector timerConnections = new ConnectionCollector();
        ConnectionCollector playerDataConnections = new ConnectionCollector();
        ConnectionCollector playerConnections = new ConnectionCollector();
        ConnectionCollector gameStatsConnections = new ConnectionCollector();

        bool energyTimer;

        void Awake()
        {
            gameStatic = ReadGameDataFromDisk();

            PlayerData p = ReadPlayerFromDisk();
            // A null result (no save, or a failed read) or newPlayer falls back to the defaults:
            // 10 lives, level 1 and volumes of 0.75.
            if (!newPlayer && p != null)
            {
                player = p;
            }
            else
            {
                player = new PlayerData();
            }

            instance = this;
            connections.DisconnectAll();

            Amplitude amplitude = Amplitude.Instance;
            amplitude.init ("YOUR_AMPLITUDE_API_KEY");

            InitPlayGames();

            StartCoroutine (AutosaveCoroutine ());
        }

        public IEnumerator AutosaveCoroutine()
        {
            while (true)
            {
                // Saves every 180 seconds of scaled game time, so a timeScale of zero holds the
                // autosave back.
                yield return new WaitForSeconds(180);
                SavePlayerData();
            }
        }

        /// <summary>
        /// Save file under persistentDataPath, used by both reads and writes.
        /// </summary>
        private static string savePath
        {
            get
            {
                return Application.persistentDataPath + "/player.dat";
            }
        }

        /// <summary>
        /// Reads the StaticData TextAsset from Resources, not from a save file, and deserializes
        /// its bytes; a payload of another type yields null through the as cast.
        /// </summary>
        public static GameData ReadGameDataFromDisk()
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            TextAsset staticdata = Resources.Load("StaticData") as TextAsset;
            Stream stream = new MemoryStream(staticdata.bytes);
            return bformatter.Deserialize(stream) as GameData;
        }

        public PlayerData ReadPlayerFromDisk()
        {
            PlayerData p = null;

            // Returns null when the file is missing, holds another type or fails to deserialize;
            // failures are logged and not rethrown, so Awake falls back to a new player.
            if (File.Exists(savePath))
            {
                FileStream fileStream = null;
                try
                {
                    BinaryFormatter bformatter = new BinaryFormatter();
                    fileStream = File.Open(savePath, FileMode.Open);
                    p = bformatter.Deserialize(fileStream) as PlayerData;

                    fileStream.Close();
                }
                catch (Exception e)
                {
                    if (fileStream != null && fileStream.CanRead)
                        fileStream.Close();

                    Debug.LogError("player deserialization error: " + e.Message);
                }
            }

            return p;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, and the using block closes the file even if
        /// Serialize throws.
        /// </summary>
        void SavePlayerData()
        {
            BinaryFormatter bFormatter = new BinaryFormatter();
            using (FileStream file = File.Open(savePath, FileMode.Create))
                bFormatter.Serialize(file, player);
        }

        void OnApplicationPause(bool pause)
        {
            Debug.Log("pause: " + pause);
            if (player == null)
                return;
                
            // Saves only when the application enters pause, not when it resumes.
            if (pause)
            {
                SavePlayerData();
            }
        }

        /// <summary>
        /// Disconnects first so that repeated calls, such as after PlayerData.Clear swaps in new
        /// ReactiveProperty objects, leave subscriptions only to the current properties.
        /// </summary>
        void ConnectPlayerDataToGameScreen()
        {
            playerDataConnections.DisconnectAll();

            // The sliders are set before subscribing; UniRx pushes the current value on subscribe,
            // so the audio volumes apply at once.
            scene.musicSlider.value = player.musicVolume.Value;
            playerDataConnections.add = player.musicVolume.Subscribe (m => {
                AudioControl.music_audioSource.volume = m;
            });
            
            scene.sfxSlider.value = player.sfxVolume.Value;
            playerDataConnections.add = player.sfxVolume.Subscribe (m => {
                foreach (var a in AudioControl.sfx_audioSource)
                    a.volume = m;
            });
        }

        public void SetMusicVol()
        {
            // Clamp01 keeps the stored volume in the range 0 to 1 whatever the slider reports.
            player.musicVolume.Value = Mathf.Clamp01(scene.musicSlider.value);
        }

        public void SetSfxVolume()
        {
            player.sfxVolume.Value = Mathf.Clamp01(scene.sfxSlider.value);
        }

        void OnApplicationQuit()
        {
            Debug.Log("quit");
            SavePlayerData();
        }

        void LoadPlayerData()
        {
            PlayerData p = ReadPlayerFromDisk();
            if (p != null)
            {
                player = p;
            }
        }

        public void InitPlayGames()
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            gpgInstance = GooglePlayGames.PlayGamesPlatform.Instance;
        }

        private void SetPopupView()
        {
            AndroidJavaClass unityplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = unityplayer.GetStatic<AndroidJavaObject>("currentActivity");
        }

        /// <summary>
        /// Wiring waits one second after Start, so scene and AudioControl must be assigned by then;
        /// a new save has persistent.firstTime set to true and so triggers PlayTutorial.
        /// </summary>
        IEnumerator Start()
        {
            yield return new WaitForSeconds(1);

            ConnectPlayerDataToGameScreen();
            ConnectGameStatsToGame();

            if (player.persistent.firstTime || PLAY_TUTOR)
                PlayTutorial ();
        }


        public void ShowStartScreen()
        {
            scene.ShowScreen(Screens.menu);
        }

        public void ShowGameScreen()
        {
            scene.ShowScreen(Screens.game);
        }

        /// <summary>
        /// Tracks the panel's state here and assumes that scene.ShowHideSettings toggles in step
        /// with each call.
        /// </summary>
        bool settingsShown;

        public void ShowHideSettings()
        {
            // Schedules an interstitial half a second later, and only when the panel is being
            // opened.
            if (!settingsShown)
                Invoke ("ShowInter", 0.5f);
            
            settingsShown = !settingsShown;

            scene.ShowHideSettings();
        }

        /// <summary>
        /// From the game screen it returns to the menu, loads the last scene in build settings and
        /// toggles the settings panel; from any other screen it quits the application.
        /// </summary>
        public void Exit()
        {
            if (scene.currentScreen.Value == Screens.game)
            {
                ShowStartScreen();

                SceneManager.LoadScene(SceneManager.sceneCountInBuildSettings-1);

                ShowHideSettings();
            }
            else
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Restarts only while the game screen is up; GameStats is reset but lastLevelNum is kept.
        /// </summary>
        public void Restart()
        {
            if (scene.currentScreen.Value == Screens.game)
            {
                StartNewGame();

                ShowHideSettings();
            }
        }

        public void PlayTutorial()
        {

        }

        public void ShowInter()
        {
            adscontrol.ShowInterstitial ();
        }

        /// <summary>
        /// The build index equals lastLevelNum, so level 1 is scene 1.
        /// </summary>
        public void StartLevel()
        {
            SceneManager.LoadScene(player.lastLevelNum);
        }

        /// <summary>
        /// A fresh GameStats zeroes score, stars, starsTotal and deaths; lives and lastLevelNum
        /// carry over.
        /// </summary>
        public void StartNewGame()
        {
            player.gameStats = new GameStats();
            StartCoroutine(StartingSequence());
        }

        /// <summary>
        /// Shows the game screen, waits 1 second, shows the level_start text for 3 seconds, then
        /// loads the level.
        /// </summary>
        IEnumerator StartingSequence()
        {
            scene.ShowScreen(Screens.game);
            yield return new WaitForSeconds(1);
            scene.ShowMessage(LocalizedText.LocalString("level_start"));
            yield return new WaitForSeconds(3);
            scene.HideMessage ();

            StartLevel();
        }

        /// <summary>
        /// Waits one frame, shows level_complete for 3 seconds, then computes and reports the
        /// score.
        /// </summary>
        IEnumerator EndingSequence()
        {
            yield return null;

            scene.ShowMessage(LocalizedText.LocalString("level_complete"));
            yield return new WaitForSeconds(3);
            ShowScore();
        }

        /// <summary>
        /// Clears the message, shows the continued text for 3 seconds, then returns to the menu one
        /// second after hiding it; ScoreOk starts this coroutine.
        /// </summary>
        IEnumerator Continued()
        {
            scene.ShowMessage(string.Empty);
            yield return new WaitForSeconds(0.5f);
            scene.ShowMessage(LocalizedText.LocalString("continued"));
            yield return new WaitForSeconds(3);
            scene.HideMessage ();
            yield return new WaitForSeconds(1);

            scene.ShowScreen(Screens.menu);
        }

        IEnumerator ShowMessage(string text)
        {
            scene.ShowMessage(text);
            yield return new WaitForSeconds(0.5f);
            scene.HideMessage();
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Drops the Player's subscriptions, so no further events or lives updates reach the UI
        /// until a new Player connects.
        /// </summary>
        public void GameOver()
        {
            playerConnections.DisconnectAll ();

            scene.gameOverTween.OpenCloseObjectAnimation();
        }

        public void ShowVideoAd()
        {
            adscontrol.ShowVideoAd ();
        }

        /// <summary>
        /// Adds 3 lives, closes the game-over panel and reloads the current level, whose new Player
        /// reconnects.
        /// </summary>
        public void VideoAdShown()
        {
            player.lives.Value += 3;

            scene.gameOverTween.OpenCloseObjectAnimation();
            StartLevel();
        }

        /// <summary>
        /// Clear replaces the lives and volume properties, so the volume wiring is redone here; the
        /// new lives property is picked up when the reloaded level's Player calls ConnectPlayer.
        /// </summary>
        public void RestartFromStart()
        {
            player.Clear ();
            ConnectPlayerDataToGameScreen();

            scene.gameOverTween.OpenCloseObjectAnimation();
            StartLevel();
        }

        public void ConnectGameStatsToGame()
        {
            gameStatsConnections.DisconnectAll();
        }

        /// <summary>
        /// Called by each Player on Start; the previous Player's subscriptions are dropped first
        /// and the level's star count restarts at 0.
        /// </summary>
        public void ConnectPlayer(Player p)
        {
            playerConnections.DisconnectAll();

            player.gameStats.stars.Value = 0;

            playerConnections.add = p.win.Subscribe (u => {
                    Debug.Log("WIN");
                    Dictionary<string, object> eventProperties = new Dictionary<string, object>();
                    eventProperties.Add("lives", player.lives.Value);
                    eventProperties.Add("level", player.lastLevelNum);
                    Amplitude.Instance.logEvent("Win", eventProperties);
                    // Analytics record the level before the increment, that is, the level just
                    // won.
                    player.lastLevelNum++;

                    // Level stars are added to starsTotal only on a win.
                    player.gameStats.starsTotal += player.gameStats.stars.Value;

                // With 6 scenes in build settings, winning level 4 makes lastLevelNum 5, which
                // equals 6 minus 1, so EndingSequence runs instead of loading another level.
                if (SceneManager.sceneCountInBuildSettings-1 == player.lastLevelNum)
                {
                    StartCoroutine(EndingSequence());
                }
                else
                {
                    StartLevel();
                }
            });

            playerConnections.add = p.star.Subscribe (u => {
                player.gameStats.stars.Value++;
            });

            playerConnections.add = p.lose.Subscribe (u => {
                ShowInter ();
                
                Dictionary<string, object> eventProperties = new Dictionary<string, object>();
                eventProperties.Add("lives", player.lives.Value);
                eventProperties.Add("level", player.lastLevelNum);
                Amplitude.Instance.logEvent("Lose", eventProperties);

                // Lives are checked before they are reduced: starting from 10 lives, losses 1 to
                // 10 reload the level and bring lives down to 0, and the 11th loss ends the game.
                // With adsRemoved set, each loss resets lives to 100 instead.
                if (player.lives.Value > 0)
                {
                    StartLevel();
                    player.gameStats.deaths++;
                    if (player.persistent.adsRemoved)
                    {
                        player.lives.Value = 100;
                    }
                    else
                    {
                        player.lives.Value--;
                    }
                }
                else
                {
                    GameOver();
                }
            });

            // The UI receives the current lives now and then every later change.
            scene.game.lives = player.lives.Value;

            playerConnections.add = player.lives.Subscribe (l => {
                scene.game.lives = l;
            });

            playerConnections.add = player.gameStats.stars.Subscribe (s => {
                scene.game.stars = s;
            });
            
            // Button input reaches the current Player only through these subscriptions, which
            // ConnectPlayer and GameOver drop.
            playerConnections.add = actionDown.Subscribe ( u => {
                p.action.ActDown();
            });
            playerConnections.add = actionUp.Subscribe ( u => {
                p.action.ActUp();
            });
        }
        
        /// <summary>
        /// Long-lived subjects fed by ActDownPlayer and ActUpPlayer, so UI buttons need no
        /// reference to the per-level Player.
        /// </summary>
        Subject<Unit> actionDown = new Subject<Unit>();
        Subject<Unit> actionUp = new Subject<Unit>();

        public void ActDownPlayer()
        {
            actionDown.OnNext (Unit.Default);
        }

        public void ActUpPlayer()
        {
            actionUp.OnNext (Unit.Default);
        }

        /// <summary>
        /// Stores the sign-in result and runs the callback whether or not sign-in succeeded.
        /// </summary>
        public void Autentificate (Action callback = null)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
                {
                    UserAuthenticated.Value = success;

                    Debug.Log ("Authorization:" + success);

                    if (callback != null)
                        callback();
                });
        }

        public void MoreGames()
        {
            Application.OpenURL ("market://search?q=ExampleStudio");
        }

        /// <summary>
        /// Opens the leaderboard after every sign-in attempt, even a failed one.
        /// </summary>
        public void ShowRatings()
        {
            Autentificate(()=>
                {
                    Social.ShowLeaderboardUI();
                });
        }

        public void ShowScore()
        {
            // The score is 5000, minus 50 per death, plus 100 per banked star: 4 deaths and 6
            // stars give 5000 - 200 + 600 = 5400.
            player.gameStats.score.Value = 5000 - 50 * instance.player.gameStats.deaths + 100 * instance.player.gameStats.starsTotal;

            scene.ShowScore();
            scene.scoreWindowController.ShowScore();

            // The result of the report is ignored.
            Social.ReportScore(player.gameStats.score.Value, "YOUR_LEADERBOARD_ID", (bool b) =>
            {

            });
        }

        /// <summary>
        /// Closes the score window and hands over to Continued, which returns to the menu.
        /// </summary>
        public void ScoreOk()
        {
            scene.scoreWindowController.EndScore();
            scene.HideScore();

            StartCoroutine (Continued ());
        }
    }
}
