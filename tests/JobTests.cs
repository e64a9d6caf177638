/*
 * Each test drives the example game through scripted input lines sent to Example.Do, then checks
 * the scene, the player data and the text the game wrote to the console. Every test starts from
 * the constructor's fresh setup: a new temporary data directory, the Android platform, an English
 * UI culture and a redirected console, then Example.Start. Tests share static state (Application
 * settings, Console, GameController.instance, Engine.objects), so parallel runs are switched off.
 * NewGame and Do chain inputs, and the wait lines give timed steps room to finish before an
 * assertion.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dordevel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, each through the example's scenes as a player would drive them.
public class JobTests
{
    /// <summary>
    /// Collects everything written to Console, so assertions can search it for log lines such as
    /// sound, ad and analytics messages; xUnit builds a new class instance per test, so each test
    /// starts with an empty log.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// The order matters: the data path, platform, culture and console must all be set before
    /// Example.Start, because Start reads the save, picks label text and writes "analytics started"
    /// into the log.
    /// </summary>
    public JobTests()
    {
        // A fresh directory means no player.dat from another test is read, and the save tests can
        // check the file's presence there.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // On Android the restore-purchases label stays hidden; the labels test switches to
        // IPhonePlayer to see it shown.
        Application.platform = RuntimePlatform.Android;
        CultureInfo.CurrentUICulture = new CultureInfo("en");
        Console.SetOut(output);
        Example.Start();
    }

    static GameController Game => GameController.instance;
    static SceneController Scene => Game.scene;
    /// <summary>
    /// Holds the whole log since construction, so a Contains check also matches lines written by
    /// earlier Example.Start calls in the same test.
    /// </summary>
    string Output => output.ToString();

    static void Do(params string[] lines)
    {
        foreach (var line in lines)
            Example.Do(line);
    }

    /// <summary>
    /// First throws when no object has that exact name, so a missing object fails the test with an
    /// exception rather than a failed assertion; that is why the exit test uses DoesNotContain for
    /// "Player".
    /// </summary>
    static GameObject Find(string name) => Engine.objects.First(o => o.name == name);

    /// <summary>
    /// Setting lastLevelNum before the click makes the game open on that level: level 1 gives a
    /// Jump action and level 2 a Run action. The 4.1 s wait covers 1 s before the message plus
    /// about 3 s of it, as the new-game test times it.
    /// </summary>
    static void NewGame(int level = 1)
    {
        Game.player.lastLevelNum = level;
        Do("click StartNewGame", "wait 4.1");
    }

    [Fact]
    public void Start_LoadsDataAndPlayerThenSetsVolumesAndShowsMenu()
    {
        Assert.Equal("GET READY!", LocalizedText.LocalString("level_start"));
        Assert.Equal(10, Game.player.lives.Value);
        Assert.Contains("analytics started", Output);
        Assert.NotNull(Game.gpgInstance);
        Assert.Equal(0.75f, Scene.musicSlider.value);
        Assert.Equal(0.75f, Game.AudioControl.music_audioSource.volume);
        Assert.Equal(0.75f, Game.AudioControl.sfx_audioSource[0].volume);
        Assert.Equal(Screens.menu, Scene.currentScreen.Value);
        Assert.True(Scene.menuScreen.activeSelf);
        Assert.False(Scene.gameScreen.activeSelf);
    }

    [Fact]
    public void Start_WithUnreadableSave_LogsTheErrorAndMakesANewPlayer()
    {
        // Text that is not a serialized player makes loading fail, so Start must log the error and
        // fall back to a new player on level 1.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "player.dat"), "not a player");
        Example.Start();
        Assert.Contains("error: player deserialization error", Output);
        Assert.Equal(1, Game.player.lastLevelNum);
    }

    [Fact]
    public void Labels_ShowTheTextOfTheMachinesLanguage_AndIOSOnlyShowsOnIOSOnly()
    {
        Assert.Equal("PLAY", Find("PlayLabel").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("HOLD TO JUMP", Find("Hint").GetComponent<TextMesh>().text);
        Assert.Equal("RESTORE PURCHASES", Find("RestoreLabel").GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(Find("RestoreLabel").activeSelf);
        // For these two keys the expected text is the literal "No " followed by the key.
        Assert.Equal("No nothing", LocalizedText.LocalString("nothing"));
        Assert.Equal("No restore", LocalizedTextMesh.LocalString("restore"));

        // Labels get their text during Start, so Start must run again after the culture changes.
        CultureInfo.CurrentUICulture = new CultureInfo("ru");
        Example.Start();
        Assert.Equal("ИГРАТЬ", Find("PlayLabel").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("ДЕРЖИ, ЧТОБЫ ПРЫГНУТЬ", Find("Hint").GetComponent<TextMesh>().text);
        Assert.Equal("ВОССТАНОВИТЬ ПОКУПКИ", Find("RestoreLabel").GetComponent<UnityEngine.UI.Text>().text);

        Application.platform = RuntimePlatform.IPhonePlayer;
        Example.Start();
        Assert.True(Find("RestoreLabel").activeSelf);
    }

    [Fact]
    public void NewGame_ShowsGameScreenThenMessageThenLevel()
    {
        // The screen switches at once on the click; the message appears after 1 s and is gone 3.1
        // s later.
        Do("click StartNewGame");
        Assert.Equal(Screens.game, Scene.currentScreen.Value);
        Do("wait 1");
        Assert.True(Scene.message.activeSelf);
        Assert.Equal("GET READY!", Scene.messageText.text);
        Do("wait 3.1");
        Assert.False(Scene.message.activeSelf);
        Assert.IsType<Jump>(Player.instance.action);
        Assert.Equal("X 10", Scene.game.LivesText.text);
        Assert.Equal("X 0", Scene.game.StarsText.text);
    }

    [Fact]
    public void Jump_ChargesOnTheGroundOnly_AndJumpsWithTheCharge()
    {
        NewGame();
        var jump = (Jump)Player.instance.action;
        // A press while airborne does not charge: charging needs a "land Ground" first.
        Do("down");
        Assert.False(jump.jumpCharge);
        Do("land Ground", "down", "wait 0.5");
        Assert.True(jump.p.gameObject.activeSelf);
        // Holding for 0.5 s fills the bar to 0.5–0.6, and its x scale follows the fill.
        Assert.InRange(jump.p.fillAmount, 0.5f, 0.6f);
        Assert.InRange(jump.p.barImg.localScale.x, 0.5f, 0.6f);
        Do("up");
        Assert.False(jump.p.gameObject.activeSelf);
        // Releasing jumps with an upward speed of 5–6 and plays the jump sound at the default 0.75
        // volume.
        Assert.InRange(jump.b.velocity.y, 5f, 6f);
        Assert.Contains("sound jump at volume 0.75", Output);
        // After dying, a press no longer starts a charge.
        Do("touch Lose", "down");
        Assert.False(jump.jumpCharge);
    }

    [Fact]
    public void Run_EachTapAddsSpeed_UpToMaxSpeed()
    {
        NewGame(2);
        var run = (Run)Player.instance.action;
        var x = run.transform.position.x;
        // Two taps from rest give speed 2 in both the mover and the animator; one second at speed
        // 2 moves the runner 2–2.2 units. Two more taps give 3, not 4, so 3 is the cap.
        Do("down", "down");
        Assert.Equal(2, run.GetComponent<SimpleMove>().moveVector.x);
        Assert.Equal(2, run.animator.GetFloat("speed"));
        Do("wait 1");
        Assert.InRange(run.transform.position.x - x, 2f, 2.2f);
        Do("down", "down");
        Assert.Equal(3, run.GetComponent<SimpleMove>().moveVector.x);
        Assert.Equal(3, run.animator.GetFloat("speed"));
    }

    [Fact]
    public void Star_CountsAndBlinks()
    {
        NewGame();
        // Right after a star is taken the counter text is disabled to blink; a second later it is
        // enabled again and reads X 2.
        Do("wait 1", "touch Star");
        Assert.False(Scene.game.StarsText.enabled);
        Do("touch Star", "wait 1");
        Assert.Equal(2, Game.player.gameStats.stars.Value);
        Assert.Equal("X 2", Scene.game.StarsText.text);
        Assert.True(Scene.game.StarsText.enabled);
    }

    [Fact]
    public void Win_LoadsTheNextLevel_AfterTheLastShowsTheScoreThenTheMenu()
    {
        NewGame();
        // Winning level 1 with one star moves to level 2, adds the star to starsTotal and switches
        // to the Run action.
        Do("touch Star", "touch Win", "wait 0.1");
        Assert.Equal(2, Game.player.lastLevelNum);
        Assert.Equal(1, Game.player.gameStats.starsTotal);
        Assert.IsType<Run>(Player.instance.action);
        // Level 2 is the last: the win logs analytics with the lives still at 10, shows the
        // completion message and after 3 s the score window, whose score is also sent to the
        // leaderboard.
        Do("touch Star", "touch Win", "wait 0.1");
        Assert.Contains("analytics Win: lives 10, level 2", Output);
        Assert.Equal("ALL LEVELS COMPLETE!", Scene.messageText.text);
        Do("wait 3");
        Assert.True(Scene.scoreWindow.activeSelf);
        Assert.Equal("5200", Scene.scoreWindowController.scoreText.text);
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: score 5200", Output);
        Do("click ScoreOk", "wait 1");
        Assert.False(Scene.scoreWindow.activeSelf);
        Assert.Equal("TO BE CONTINUED...", Scene.messageText.text);
        Do("wait 4");
        Assert.Equal(Screens.menu, Scene.currentScreen.Value);
    }

    [Fact]
    public void Lose_DiesThenAdLifeLessAndRestart_AndGameOverWithNoLives()
    {
        NewGame();
        var player = Player.instance;
        // Dying plays the death animation and sound and stops the mover at once; 1.1 s later a
        // video ad is shown, analytics logs the lives before the loss, lives drop to 9 and a new
        // Player instance replaces the old one.
        Do("touch Lose");
        Assert.True(player.animator.GetBool("death"));
        Assert.False(player.GetComponent<Move>().move);
        Assert.Contains("sound die", Output);
        Do("wait 1.1");
        Assert.Contains("ad shown: video", Output);
        Assert.Contains("analytics Lose: lives 10, level 1", Output);
        Assert.Equal(9, Game.player.lives.Value);
        Assert.Equal(1, Game.player.gameStats.deaths);
        Assert.NotSame(player, Player.instance);
        Assert.Equal("X 9", Scene.game.LivesText.text);
        // With no lives left, the next death shows the GameOver object instead of restarting.
        Game.player.lives.Value = 0;
        Do("touch Lose", "wait 1.1");
        Assert.True(Find("GameOver").activeSelf);
    }

    [Fact]
    public void Lose_WithAdsRemoved_KeepsAHundredLivesAndHidesThem()
    {
        // The flag is set before the game starts; a death then leaves 100 lives and a blank lives
        // label.
        Game.player.persistent.adsRemoved = true;
        NewGame();
        Do("touch Lose", "wait 1.1");
        Assert.Equal(100, Game.player.lives.Value);
        Assert.Equal("", Scene.game.LivesText.text);
    }

    [Fact]
    public void GameOver_VideoAdGivesThreeLives_RestartFromStartClearsThePlayer()
    {
        Game.player.lives.Value = 0;
        Do("music 0.3");
        NewGame(2);
        // Watching the video ad on the game-over screen grants 3 lives and resumes the same level
        // (Run on level 2).
        Do("touch Lose", "wait 1.1", "click ShowVideoAd", "wait 0.1");
        Assert.Equal(3, Game.player.lives.Value);
        Assert.False(Find("GameOver").activeSelf);
        Assert.IsType<Run>(Player.instance.action);
        Game.player.lives.Value = 0;
        // Restarting from the start resets the player: 10 lives, level 1 with Jump, and the music
        // slider back to the 0.75 default.
        Do("touch Lose", "wait 1.1", "click RestartFromStart", "wait 0.1");
        Assert.Equal(10, Game.player.lives.Value);
        Assert.False(Find("GameOver").activeSelf);
        Assert.IsType<Jump>(Player.instance.action);
        Assert.Equal(0.75f, Scene.musicSlider.value);
        Do("music 0.2");
        Assert.Equal(0.2f, Game.AudioControl.music_audioSource.volume);
    }

    [Fact]
    public void Settings_OpenWithAnAd_SetTheVolumes_AndTheLayerCloses_ExitOnMenuQuits()
    {
        // The settings panel opens at once, but its ad only appears after half a second.
        Do("click ShowHideSettings");
        Assert.True(Scene.settings.activeSelf);
        Assert.DoesNotContain("ad shown", Output);
        Do("wait 0.5");
        Assert.Contains("ad shown: video", Output);
        // An sfx value of 2 leaves the sfx source at volume 1.
        Do("music 0.3", "sfx 2");
        Assert.Equal(0.3f, Game.AudioControl.music_audioSource.volume);
        Assert.Equal(1f, Game.AudioControl.sfx_audioSource[0].volume);
        Do("popup");
        Assert.False(Scene.settings.activeSelf);
        // Exit pressed on the menu stops the engine.
        Do("click ShowHideSettings", "click Exit");
        Assert.False(Engine.running);
    }

    [Fact]
    public void Settings_RestartAndExitInAGame()
    {
        NewGame();
        // Restart inside a game closes settings and clears the collected stars.
        Do("touch Star", "click ShowHideSettings", "click Restart");
        Assert.False(Scene.settings.activeSelf);
        Assert.Equal(0, Game.player.gameStats.stars.Value);
        // Exit inside a game goes back to the menu and removes the player while the engine keeps
        // running.
        Do("wait 4.1", "click ShowHideSettings", "click Exit", "wait 0.1");
        Assert.False(Scene.settings.activeSelf);
        Assert.Equal(Screens.menu, Scene.currentScreen.Value);
        Assert.DoesNotContain(Engine.objects, o => o.name == "Player");
        Assert.True(Engine.running);
    }

    [Fact]
    public void Save_PauseAutosaveAndQuitWriteThePlayer_TheNextStartReadsIt()
    {
        var file = Path.Combine(Application.persistentDataPath, "player.dat");
        // Pausing writes the save at once; after the file is deleted, 180 s of play writes it
        // again.
        Do("pause");
        Assert.True(File.Exists(file));
        File.Delete(file);
        Do("wait 180");
        Assert.True(File.Exists(file));
        Game.player.lastLevelNum = 2;
        Game.player.lives.Value = 4;
        // Quitting writes the level, lives and music volume, and the next Start reads all three
        // back.
        Do("music 0.2", "quit");
        Example.Start();
        Assert.Equal(2, Game.player.lastLevelNum);
        Assert.Equal(4, Game.player.lives.Value);
        Assert.Equal(0.2f, Scene.musicSlider.value);
        Assert.Equal(0.2f, Game.AudioControl.music_audioSource.volume);
    }

    [Fact]
    public void LevelObjects_LaserSwitches_PlatformCarriesItsRider_StarTurns()
    {
        NewGame();
        var laser = Find("Laser");
        var platform = Find("Platform").transform;
        // At 2.5 s the laser's collider and sprite are off and the platform sits at x 11–11.2; a
        // second later the laser is back on with its sound and the platform is near x 10.
        Do("wait 2.5");
        Assert.False(laser.GetComponent<Collider2D>().enabled);
        Assert.False(laser.GetComponent<SpriteRenderer>().enabled);
        Assert.InRange(platform.position.x, 11f, 11.2f);
        Do("wait 1");
        Assert.Contains("sound platform", Output);
        Assert.True(laser.GetComponent<Collider2D>().enabled);
        Assert.Contains("sound laser", Output);
        Assert.InRange(platform.position.x, 9.8f, 10.2f);
        Assert.InRange(Find("Star").transform.eulerAngles.z, -330f, -310f);

        var rider = Player.instance.transform;
        // Landing on the platform parents the player to it; in 0.5 s the player's offset from the
        // platform still grows by about 0.5. Leaving clears the parent.
        Do("land Platform");
        Assert.Same(platform, rider.parent);
        var before = rider.position.x - platform.position.x;
        Do("wait 0.5");
        Assert.InRange(rider.position.x - platform.position.x - before, 0.45f, 0.55f);
        Do("leave Platform");
        Assert.Null(rider.parent);
    }

    [Fact]
    public void Ratings_SignInAnswersNoThenLeaderboard_MoreGamesOpensTheStore()
    {
        // Authentication starts true; after opening ratings it reads false, yet the leaderboard is
        // still shown.
        Game.UserAuthenticated.Value = true;
        Do("click ShowRatings", "click MoreGames");
        Assert.False(Game.UserAuthenticated.Value);
        Assert.Contains("leaderboard shown", Output);
        Assert.Contains("open market://search?q=ExampleStudio", Output);
    }

    [Fact]
    public void GameData_GoesThroughXmlAndBackUnchanged()
    {
        // Serializes the static game data to XML and back, then compares the string keys and each
        // Russian text.
        var serializer = new XmlSerializer(typeof(GameData));
        var xml = new StringWriter();
        serializer.Serialize(xml, Game.gameStatic);
        var back = (GameData)serializer.Deserialize(new StringReader(xml.ToString()));
        Assert.Equal(Game.gameStatic.strings.Keys, back.strings.Keys);
        Assert.All(back.strings, s => Assert.Equal(Game.gameStatic.strings[s.Key].string_ru, s.Value.string_ru));
    }
}
