// Stand-in for the Unity engine (not the real engine): Animator, renderers, audio, 2D colliders, Screen, Application, Debug, Input, Resources and inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public class Animator : Behaviour
{
    class State { public string name; public int hash; public float length; }
    List<State> states = new();
    State cur;
    float t;
    public float speed = 1;

    // Stand-in only: declares a state; the first one is the default, playing from 0.
    public void AddState(string name, float length)
    {
        var s = new State { name = name, hash = StringToHash(name), length = length };
        states.Add(s);
        cur ??= s;
    }

    /// <summary>
    /// The layer is ignored and normalizedTime defaults to 0, so playing the current state again
    /// restarts it; Unity defaults to negative infinity, which leaves an already playing state
    /// where it is.
    /// </summary>
    public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Go(StringToHash(stateName), normalizedTime, stateName);
    public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => Go(stateNameHash, normalizedTime, "#" + stateNameHash);

    void Go(int hash, float n, string what)
    {
        var s = states.Find(x => x.hash == hash);
        if (s == null) { Debug.LogError($"Animator on '{name}': state {what} not found."); return; }
        cur = s;
        t = n * s.length;
    }

    public void Update(float deltaTime) => t += deltaTime * speed;
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => cur == null ? default : new(cur.name, cur.length, t);

    public static int StringToHash(string name)
    {
        // Unity hashes names by another method, so these values differ from Unity's and match only
        // hashes made here.
        int h = 17;
        foreach (char c in name) h = h * 31 + c;
        return h;
    }
}

public struct AnimatorStateInfo
{
    readonly string n;
    internal AnimatorStateInfo(string name, float length, float elapsed)
    {
        n = name;
        this.length = length;
        normalizedTime = length > 0 ? elapsed / length : 1;
    }
    public float length { get; }
    public float normalizedTime { get; }
    public bool IsName(string name) => name == n || name == "Base Layer." + n;
}

public class Renderer : Behaviour { }

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
    public string sortingLayerName = "Default";
}

public class Sprite : Object { }

public class Material : Object
{
    public Vector2 mainTextureOffset;
    public Material(string name) => this.name = name;
}

public class AudioClip : Object
{
    public float length { get; private set; }
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new() { name = name, length = (float)lengthSamples / frequency };
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1, time;
    bool paused;
    public bool isPlaying { get; private set; }

    public void Play()
    {
        if (clip == null) return;
        if (time >= clip.length) time = 0;
        isPlaying = true;
        paused = false;
        Engine.Sound(this, clip);
    }

    public void Pause() { paused |= isPlaying; isPlaying = false; }
    public void UnPause() { if (paused) isPlaying = true; paused = false; }
    public void Stop() { isPlaying = paused = false; time = 0; }
    public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Engine.Sound(this, clip);

    internal void Advance(float dt)
    {
        if (!isPlaying) return;
        time += dt;
        if (time < clip.length) return;
        time = clip.length;
        isPlaying = false;
    }
}

// Stand-in: every 2D collider is an axis-aligned box.
public class Collider2D : Behaviour
{
    public Vector2 offset, size = Vector2.one;
}

public class BoxCollider2D : Collider2D { }
public class CapsuleCollider2D : Collider2D { }
public class PolygonCollider2D : Collider2D { }

public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

public static class Screen
{
    /// <summary>
    /// A fixed list of four sizes; Unity lists the sizes the display supports.
    /// </summary>
    public static Resolution[] resolutions => new Resolution[]
    {
        new() { width = 1280, height = 720 }, new() { width = 1600, height = 900 },
        new() { width = 1920, height = 1080 }, new() { width = 2560, height = 1440 },
    };
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;

    public static void SetResolution(int width, int height, FullScreenMode mode)
    {
        // Applied at once; Unity applies a resolution change when the current frame finishes.
        Screen.width = width;
        Screen.height = height;
        fullScreenMode = mode;
    }
}

public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, WebGLPlayer }

public static class Application
{
    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    /// <summary>
    /// Only sets a flag; a Unity player closes the application.
    /// </summary>
    public static void Quit() => Engine.QuitRequested = true;
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
}

public static class Input
{
    public static bool GetButtonDown(string buttonName) => Engine.btnDown.Contains(buttonName);
    public static bool GetButtonUp(string buttonName) => Engine.btnUp.Contains(buttonName);
}

public static class Resources
{
    /// <summary>
    /// Frees nothing and returns an operation already done; Unity's frees unreferenced assets over
    /// following frames.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new() { isDone = true };
}

public class HeaderAttribute : Attribute
{
    public readonly string header;
    public HeaderAttribute(string header) => this.header = header;
}

public class SerializeFieldAttribute : Attribute { }
public class HideInInspectorAttribute : Attribute { }

public class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
}
