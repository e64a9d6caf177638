// Does the engine's part for the game: builds in code the objects that the scene files would
// hold, runs the frames and turns typed commands into touches, clicks and contacts.
using System;
using System.Globalization;
using System.Linq;
using Dordevel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    const float Frame = 0.05f;
    const string Commands = "commands: click METHOD, music V, sfx V, down, up, touch Star|Win|Lose, land NAME, leave NAME, popup, wait S, pause, quit, look";

    /// <summary>
    /// Reads one command per line until input ends or a command quits the game. A failing command
    /// only prints its message, so the session goes on.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (Engine.running && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        // Input ended while the game still runs, so quitting here sends OnApplicationQuit to every
        // object.
        if (Engine.running)
            Application.Quit();
    }

    /// <summary>Registers the build's scenes, loads the first and runs frames until the game's start has run.</summary>
    public static void Start()
    {
        Engine.Reset();
        // Build indexes 0 to 3 are the start scene, the two levels and a scene that builds
        // nothing. Loading index 3 therefore leaves only the objects kept with DontDestroyOnLoad.
        SceneManager.scenes.AddRange(new Action[] { StartScene, JumpLevel, RunLevel, () => { } });
        // LoadScene only marks the index; the first Step of the wait below builds the start scene.
        SceneManager.LoadScene(0);
        Wait(1.1f);
    }

    /// <summary>
    /// Runs one typed command, then advances one frame so its effects get an Update. The wait, quit
    /// and unknown commands return before that step.
    /// </summary>
    public static void Do(string line)
    {
        // Splits the line into the command word and the rest. An empty line yields no words, so
        // FirstOrDefault gives null and the help text is printed.
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = words.Length > 1 ? words[1].Trim() : "";
        var game = GameController.instance;
        switch (words.FirstOrDefault())
        {
            case "click":
                // Looks up a public method of GameController by the typed name, as a UI button
                // would call it. It is invoked with no arguments, so a method that takes
                // parameters throws and Main prints the error.
                var method = typeof(GameController).GetMethod(arg);
                if (method == null)
                    goto default;
                method.Invoke(game, null);
                break;
            case "music":
                // Invariant culture makes 0.5 parse the same on every system. The handler then
                // reads the slider as if the player had dragged it.
                game.scene.musicSlider.value = float.Parse(arg, CultureInfo.InvariantCulture);
                game.SetMusicVol();
                break;
            case "sfx":
                game.scene.sfxSlider.value = float.Parse(arg, CultureInfo.InvariantCulture);
                game.SetSfxVolume();
                break;
            case "down":
                game.ActDownPlayer();
                break;
            case "up":
                game.ActUpPlayer();
                break;
            case "touch":
                // Picks the first visible object with that tag whose collider is on, so an object
                // with its collider switched off cannot be touched.
                var trigger = Engine.objects.FirstOrDefault(o => o.tag == arg && o.activeInHierarchy && o.GetComponent<Collider2D>().enabled);
                if (trigger == null)
                {
                    Console.WriteLine("nothing tagged " + arg + " to touch");
                    break;
                }
                var player = Player.instance;
                // Remembered so that Lose is scheduled only when this touch is the one that kills
                // the player, and not again on later touches.
                var died = player.hasDied;
                player.gameObject.SendMessage("OnTriggerEnter2D", trigger.GetComponent<Collider2D>());
                // The one-second delay runs as a coroutine, so Lose happens about 20 frames of
                // 0.05 s later, during later commands or a wait.
                if (!died && player.hasDied)
                    player.Invoke("Lose", 1);  // the death animation's event
                break;
            case "land":
                Contact(arg, "OnCollisionEnter2D");
                break;
            case "leave":
                Contact(arg, "OnCollisionExit2D");
                break;
            case "popup":
                game.scene.popupLayer.Click();
                break;
            case "wait":
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                // Wait advances its own frames, so no extra step follows.
                return;
            case "pause":
                // Iterates a copy because a handler that creates objects would add to
                // Engine.objects during the loop.
                foreach (var o in Engine.objects.ToList())
                    o.SendMessage("OnApplicationPause", true);
                break;
            case "quit":
                Application.Quit();
                // The engine has stopped, so no frame follows.
                return;
            case "look":
                // Only root objects are passed here; Look walks down to their children.
                foreach (var o in Engine.objects.Where(o => o.transform.parent == null))
                    Look(o.transform, "");
                break;
            default:
                Console.WriteLine(Commands);
                return;
        }
        Engine.Step(Frame);
    }

    static void Wait(float seconds)
    {
        // Steps whole frames until the time is reached: wait 1.1 runs 22 frames of 0.05 s. The
        // small margin keeps float rounding of the running sum from adding a 23rd frame, and a
        // wait of 0.07 runs 2 frames.
        for (float t = 0; t < seconds - 1e-4f; t += Frame)
            Engine.Step(Frame);
    }

    /// <summary>
    /// Fakes a collision between the player and the first active object of that name. The message
    /// goes to both sides, each with the other's collider. First throws when no such object exists,
    /// and Main prints that.
    /// </summary>
    static void Contact(string name, string message)
    {
        var other = Engine.objects.First(o => o.name == name && o.activeInHierarchy);
        var player = Player.instance.gameObject;
        player.SendMessage(message, new Collision2D { collider = other.GetComponent<Collider2D>() });
        other.SendMessage(message, new Collision2D { collider = player.GetComponent<Collider2D>() });
    }

    static void Look(Transform t, string indent)
    {
        var o = t.gameObject;
        // Position is shown only when off the origin, and rotation only when turned.
        var place = t.position.x == 0 && t.position.y == 0 ? "" : " at " + t.position;
        var turn = t.eulerAngles.z == 0 ? "" : $" turned {t.eulerAngles.z:0}";
        Console.WriteLine(indent + o.name + place + turn + string.Concat(o.components.Select(State)) + (o.activeSelf ? "" : " (hidden)"));
        // A hidden object's children are not listed.
        if (o.activeSelf)
            foreach (var child in t.children)
                Look(child, indent + "  ");
    }

    /// <summary>
    /// Adds one short note per component kind to the Look line. A disabled Text shows as blinking,
    /// because Blinker hides a Text by disabling it.
    /// </summary>
    static string State(Component c) => c switch
    {
        Text text => $" \"{text.text}\"" + (text.enabled ? "" : " (blinking)"),
        TextMesh mesh => $" \"{mesh.text}\"",
        Slider slider => $" slider {slider.value}",
        AudioSource audio => $" volume {audio.volume}",
        Player player => $", died {player.hasDied}",
        SimpleMove move => $", moving {move.move} by {move.moveVector}",
        Rigidbody2D body => $", velocity {body.velocity}",
        Animator animator => string.Concat(animator.parameters.Select(p => $", {p.Key} {p.Value}")),
        ProgressSprite progress => $" charge {progress.fillAmount:0.00}",
        Collider2D collider => collider.enabled ? "" : " collider off",
        SpriteRenderer sprite => sprite.enabled ? "" : " sprite off",
        _ => ""
    };

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var o = new GameObject(name);
        // The parent is set before the position, so x and y are world coordinates: Bar at (0, 2)
        // under Charge at (0, 2) ends with a local position of (0, 0).
        o.transform.SetParent(parent?.transform);
        o.transform.position = new Vector3(x, y);
        return o;
    }

    static Text Label(string name, GameObject parent, string stringId = null)
    {
        var text = Make(name, parent).AddComponent<Text>();
        // The id goes on a LocalizedText beside the label; labels without an id keep whatever text
        // code sets.
        if (stringId != null)
            text.gameObject.AddComponent<LocalizedText>().sringId = stringId;
        return text;
    }

    static GameObject Panel(string name, GameObject parent, string titleId)
    {
        var panel = Make(name, parent);
        Label(name + "Title", panel, titleId);
        // Panels start hidden. With a null title id the title label is a plain Text, which Message
        // later uses for its text.
        panel.SetActive(false);
        return panel;
    }

    static void StartScene()
    {
        var root = Make("Game");
        // The start scene's root survives later scene loads, so the controller and UI stay across
        // levels while level objects are replaced.
        UnityEngine.Object.DontDestroyOnLoad(root);
        var controller = root.AddComponent<GameController>();
        var audio = controller.AudioControl = root.AddComponent<AudioController>();
        controller.adscontrol = root.AddComponent<AdsController>();
        audio.music_audioSource = root.AddComponent<AudioSource>();
        // PlaySfx only uses the first effect source, so one is enough.
        audio.sfx_audioSource = new[] { root.AddComponent<AudioSource>() };
        audio.jump = new AudioClip { name = "jump" };
        audio.laser = new AudioClip { name = "laser" };
        audio.platform = new AudioClip { name = "platform" };
        audio.die = new AudioClip { name = "die" };
        Make("Hint", root, 0, 3).AddComponent<TextMesh>().gameObject.AddComponent<LocalizedTextMesh>().sringId = "hint";

        var ui = Make("UI", root);
        var scene = controller.scene = ui.AddComponent<SceneController>();
        scene.menuScreen = Make("MenuScreen", ui);
        Label("PlayLabel", scene.menuScreen, "play");
        Label("RestoreLabel", scene.menuScreen, "restore").gameObject.AddComponent<IOSOnly>();
        scene.gameScreen = Make("GameScreen", ui);
        scene.game = scene.gameScreen.AddComponent<GameUI>();
        scene.game.LivesText = Label("Lives", scene.gameScreen);
        scene.game.StarsText = Label("Stars", scene.gameScreen);
        scene.game.starBlinker = scene.game.StarsText.gameObject.AddComponent<Blinker>();
        scene.settings = Panel("Settings", ui, "settings");
        // As a child of Settings, the popup layer is hidden and shown along with it.
        scene.popupLayer = Make("PopupLayer", scene.settings).AddComponent<PopupLayer>();
        Label("MusicLabel", scene.settings, "music");
        scene.musicSlider = Make("MusicSlider", scene.settings).AddComponent<Slider>();
        Label("SfxLabel", scene.settings, "sfx");
        scene.sfxSlider = Make("SfxSlider", scene.settings).AddComponent<Slider>();
        scene.message = Panel("Message", ui, null);
        // Message has no Text of its own, so this finds the untitled label that Panel made.
        scene.messageText = scene.message.GetComponentInChildren<Text>();
        scene.gameOverTween = Panel("GameOver", ui, "game_over").AddComponent<OpenCloseTween>();
        scene.scoreWindow = Panel("ScoreWindow", ui, "score");
        scene.scoreWindowController = scene.scoreWindow.AddComponent<ScoreWindowController>();
        scene.scoreWindowController.scoreText = Label("ScoreText", scene.scoreWindow);
    }

    static GameObject Thing(string name, string tag, float x, float y, int layer = 0)
    {
        // Level objects are roots and are not kept, so the next scene load removes them.
        var o = Make(name, null, x, y);
        o.tag = tag;
        o.layer = layer;
        o.AddComponent<Collider2D>();
        return o;
    }

    /// <summary>
    /// Builds the ground and the player with its movement components, then adds the level's action
    /// component T, which the caller sets up.
    /// </summary>
    static T Hero<T>(float speed) where T : PlayerAction, new()
    {
        Thing("Ground", "Untagged", 0, 0, 8);
        var player = Thing("Player", "Player", 0, 1);
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody2D>();
        // SimpleMove drives the player sideways at speed units per second; the run level passes 0.
        player.AddComponent<SimpleMove>().moveVector = new Vector3(speed, 0);
        player.AddComponent<Player>();
        return player.AddComponent<T>();
    }

    static void JumpLevel()
    {
        var jump = Hero<Jump>(1);
        jump.MaxJumpForce = 10;
        jump.ChargeSpeed = 1;
        // Charge sits at world (0, 2), one unit above the player, and Bar is placed at the same
        // point.
        var charge = Make("Charge", jump.gameObject, 0, 2);
        charge.AddComponent<ProgressSprite>().barImg = Make("Bar", charge, 0, 2).transform;
        Thing("Star", "Star", 3, 1).AddComponent<Rotate>().angleSpeed = 90;
        var laser = Thing("Laser", "Lose", 5, 1);
        laser.AddComponent<SpriteRenderer>();
        var times = laser.AddComponent<Laser>();
        times.OnTime = 2;
        times.OffTime = 1;
        var moving = Make("MovingPlatform", null, 7, 1);
        var platform = moving.AddComponent<MovingPlatform>();
        platform.MoveSpeed = 2;
        platform.Timeout = 1;
        // The start and end points sit at world x 7 and 11, as children of the moving object.
        Make("StartPos", moving, 7, 1);
        Make("EndPos", moving, 11, 1);
        // Created as a root at (7, 1) and then moved under MovingPlatform. SetParent keeps the
        // world position, so the platform starts at the start point.
        Thing("Platform", "Untagged", 7, 1, 9).AddComponent<Platform>().transform.SetParent(moving.transform);
        Thing("Exit", "Win", 14, 1);
        Thing("Pit", "Lose", 12, -2);
    }

    static void RunLevel()
    {
        var run = Hero<Run>(0);
        run.MaxSpeed = 3;
        run.SpeedStep = 1;
        Thing("Star", "Star", 4, 1);
        Thing("Exit", "Win", 20, 1);
        Thing("Pit", "Lose", 10, -2);
    }
}
