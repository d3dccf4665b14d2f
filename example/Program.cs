// The host's part: starts the game's first scene, runs frames of 1/60 s and takes the player's
// typed commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from standard input: Main starts the scenes, then each typed line goes to
/// Execute; game time moves only during Start's three frames and the wait command, never between
/// other commands.
/// </summary>
public static class Program
{
    /// <summary>
    /// Length of one simulated frame; wait turns seconds into a count of these, so 1 s is 60
    /// frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    static readonly string[] Buttons = { "Up", "Down", "Attack", "Jump" };

    public static void Main(string[] args)
    {
        // Both the default and the current culture are set to invariant, so the numbers Show
        // prints use a dot as the decimal separator on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.SoundStarted += (source, clip) => Console.WriteLine("sound: " + clip.name);
        // The flag may stand anywhere among the arguments; it reaches GameManager.isAutoMode
        // through Scenes.Register.
        Start(args.Contains("--auto"));
        Execute("show");
        string line;
        // Reading stops at end of input or once the engine reports a quit, whichever comes first.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    /// <summary>
    /// Registers the scenes and loads the first one, whose InitializeScene loads the other two.
    /// </summary>
    public static void Start(bool autoMode)
    {
        Scenes.Register(autoMode);
        SceneManager.LoadScene("Init");
        RunFrames(3);
    }

    public static void RunFrames(int count)
    {
        // Ends early when a quit is requested during the run; a count of zero or less runs no
        // frame.
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    public static void Execute(string line)
    {
        // Only spaces separate words, and a run of them counts as one, so "  press  Up " gives two
        // words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float value = 0;
        // Only the last word is tried as a number, with the invariant culture; a bare command
        // never has one, and value stays 0 when parsing fails. "wait 0.5" gives true and 0.5.
        bool hasNumber = words.Length > 1 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "press":
            case "release":
                // The name must match an entry in Buttons exactly, case included; press sets the
                // button down, release sets it up.
                if (words.Length == 2 && Buttons.Contains(words[1]))
                    Engine.SetButton(words[1], words[0] == "press");
                else
                    Console.WriteLine("unknown button: use Up, Down, Attack or Jump");
                break;
            case "click":
                // Finds a public, parameterless instance method declared on UIManager itself by
                // its exact name and calls it on the live instance; a missing name or extra words
                // give null and the message below.
                MethodInfo method = words.Length == 2 ? typeof(UIManager).GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes) : null;
                if (method != null)
                    method.Invoke(UIManager.Instance, null);
                else
                    Console.WriteLine("unknown button method: " + string.Join(' ', words.Skip(1)));
                break;
            case "slider":
                if (words.Length == 3 && hasNumber && (words[1] == "BGM" || words[1] == "SFX"))
                    (words[1] == "BGM" ? UIManager.Instance.BGMSlider : UIManager.Instance.SFXSlider).value = value;
                else
                    Console.WriteLine("usage: slider BGM|SFX VALUE (0 to 1)");
                break;
            case "wait":
                // Seconds are rounded to whole frames: 0.5 s runs 30 frames, while 0.005 s rounds
                // to 0 and runs none.
                if (words.Length == 2 && hasNumber && value >= 0)
                    RunFrames((int)Math.Round(value / FrameTime));
                else
                    Console.WriteLine("usage: wait SECONDS");
                break;
            case "show":
                Show();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0] + " (press, release, click, slider, wait, show, quit)");
                break;
        }
    }

    /// <summary>
    /// Prints what the screen shows.
    /// </summary>
    static void Show()
    {
        UIManager ui = UIManager.Instance;
        GameObject[] panels = { ui.StartPanel, ui.SettingPanel, ui.GamingPanel, ui.PausePanel, ui.PlayPanel, ui.EndPanel };
        // Lists only panels active in the hierarchy, in the order of the array above.
        Console.WriteLine("panels: " + string.Join(", ", panels.Where(panel => panel.activeInHierarchy).Select(panel => panel.name)));
        foreach (Text text in new[] { ui.windowSizeText, ui.ScoreText, ui.FinalScoreText, ui.ResetCountText }.Where(text => text.isActiveAndEnabled))
            Console.WriteLine($"text {text.name}: {text.text}");
        foreach (Slider slider in new[] { ui.BGMSlider, ui.SFXSlider }.Where(slider => slider.isActiveAndEnabled))
            Console.WriteLine($"slider {slider.name}: {slider.value}");
        Console.WriteLine($"window: {Screen.width}x{Screen.height} {Screen.fullScreenMode}, canvas scale {ui.GetComponent<CanvasScaler>().scaleFactor}");
        Console.WriteLine($"volume: song {AudioManager.Instance.BGMAudioSource.volume}, effects {AudioManager.Instance.SFXAudioSource.volume}");
        PlayerControl player = PlayerControl.Instance;
        // The lane is y divided by -0.5 and rounded, so y -1 prints lane 2 and a player midway
        // through a switch prints the nearer lane; the state number is printed as its StateType
        // name.
        Console.WriteLine($"player: lane {Mathf.RoundToInt(player.transform.position.y / -0.5f)}, {(StateType)player.stateMachine.currentStateType}, height {player.playerTransform.localPosition.y:0.00}");
        Console.WriteLine($"song: {AudioManager.Instance.BGMAudioSource.time:0.00} s, {GameManager.Instance.CurrentState}");
    }
}
