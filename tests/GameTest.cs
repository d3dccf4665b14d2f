using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example joins it: its scenes, frames of 1/60 s, typed commands. Fails a
/// test when the engine logged an error (an exception inside a script).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> sounds = new List<string>();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter standardError = Console.Error;

    protected GameTest(bool autoMode = false)
    {
        Engine.Reset();
        Console.SetError(errors);
        Engine.SoundStarted += (source, clip) => sounds.Add(clip.name);
        Program.Start(autoMode);
    }

    public void Dispose()
    {
        Console.SetError(standardError);
        Assert.Equal("", errors.ToString());
    }

    protected static float SongTime => AudioManager.Instance.BGMAudioSource.time;
    protected static int Score => UIManager.Instance.CurrentScore;
    protected static GameState State => GameManager.Instance.CurrentState;
    protected static int Lane => Mathf.RoundToInt(PlayerControl.Instance.transform.position.y / -0.5f);
    protected static StateType PlayerState => (StateType)PlayerControl.Instance.stateMachine.currentStateType;

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    /// <summary>
    /// Clicks Start with the song beginning at the given time and runs until the level plays.
    /// </summary>
    protected static void StartLevel(float from = 0)
    {
        GameManager.Instance.testStartTime = from;
        Run("click StartGameButton");
        for (int i = 0; i < 60 && State != GameState.Playing; i++)
        {
            Program.RunFrames(1);
        }
        Assert.Equal(GameState.Playing, State);
    }

    /// <summary>
    /// Runs until the song reaches the given time, or play stops (a hurt or the end).
    /// </summary>
    protected static void WaitUntil(float songTime)
    {
        for (int i = 0; i < 6000 && SongTime < songTime && State == GameState.Playing; i++)
        {
            Program.RunFrames(1);
        }
    }

    /// <summary>
    /// Presses a key so that the game sees it at the given song time, then lets it go.
    /// </summary>
    protected static void Tap(string button, float songTime)
    {
        WaitUntil(songTime - Program.FrameTime);
        Run("press " + button, "wait 0.05", "release " + button, "wait 0.02");
    }

    /// <summary>
    /// The Level_01 object of that type which reaches the player at the given song time.
    /// </summary>
    protected static T Find<T>(float songTime) where T : Component
    {
        Transform map = MapControl.Instance.transform;
        return Enumerable.Range(0, map.childCount).Select(i => map.GetChild(i).GetComponent<T>())
            .Single(found => found != null && Mathf.Abs(found.transform.localPosition.x / 2 - songTime) < 0.01f);
    }
}
