// Stand-in for the Unity engine (not the real engine): the host's Engine API, the frame loop, messages, waking, scenes, coroutines, input and trigger contacts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Engine
{
    internal static readonly List<GameObject> objects = new(), held = new();
    internal static readonly List<Behaviour> behaviours = new();
    internal static readonly List<Coroutine> cos = new();
    internal static readonly List<SceneData> scenes = new();
    internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new();
    internal static readonly SceneData ddol = new() { name = "DontDestroyOnLoad", state = 1 };
    internal static SceneData building, active;
    internal static HashSet<string> btnDown = new(), btnUp = new();
    static HashSet<string> pDown = new(), pUp = new();
    static readonly Dictionary<string, bool> keys = new();
    static readonly Dictionary<string, Action> builders = new();
    static readonly Dictionary<(Type, string), MethodInfo> msgs = new();
    static HashSet<(Collider2D, Collider2D)> contacts = new();

    public static bool QuitRequested { get; internal set; }
    public static event Action<AudioSource, AudioClip> SoundStarted;
    internal static void Sound(AudioSource s, AudioClip c) => SoundStarted?.Invoke(s, c);

    public static void RegisterScene(string name, Action build) => builders[name] = build;
    public static GameObject Prefab(string name) => new(name) { asset = true, sd = null };

    public static void SetButton(string name, bool down)
    {
        if (keys.GetValueOrDefault(name) == down) return;
        keys[name] = down;
        (down ? pDown : pUp).Add(name);
    }

    public static void Step(float deltaTime)
    {
        Time.Advance(deltaTime);
        foreach (var s in behaviours.OfType<AudioSource>().ToArray()) if (!s.destroyed && !s.gameObject.asset) s.Advance(deltaTime);
        foreach (var p in pending.ToArray())
            if (p.op.allowSceneActivation) { pending.Remove(p); Build(p.name, p.mode, p.op); }
        foreach (var m in Snap()) if (m.on && !m.started) { m.started = true; Call(m, "Start"); }
        btnDown = pDown; btnUp = pUp; pDown = new(); pUp = new();
        foreach (var m in Snap()) if (m.on && m.started) Call(m, "Update");
        foreach (var c in cos.ToArray())
            if (!c.done && c.frame < Time.frameCount && c.wait switch
                { WaitForSeconds => Time.time >= c.until, AsyncOperation o => o.isDone, Coroutine or WaitForEndOfFrame => false, _ => true })
                Run(c);
        foreach (var a in behaviours.OfType<Animator>().ToArray()) if (a.on) a.Update(Time.deltaTime);
        Contacts();
        foreach (var m in Snap()) if (m.on && m.started) Call(m, "LateUpdate");
        foreach (var c in cos.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) Run(c);
        objects.RemoveAll(g => g.destroyed);
        behaviours.RemoveAll(b => b.destroyed);
        cos.RemoveAll(c => c.done);
    }

    static MonoBehaviour[] Snap() => behaviours.OfType<MonoBehaviour>().ToArray();

    public static void Reset()
    {
        building = null;
        held.Clear();
        pending.Clear();
        foreach (var s in scenes.ToArray()) Unload(s);
        for (int i = 0; i < 2; i++) foreach (var g in objects.ToArray()) if (g.transform.p == null) Object.Destroy(g);
        // anything created by OnDisable/OnDestroy during the passes above is dropped silently
        foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
        objects.Clear(); behaviours.Clear(); cos.Clear(); builders.Clear(); contacts.Clear(); keys.Clear();
        btnDown.Clear(); btnUp.Clear(); pDown.Clear(); pUp.Clear();
        active = null;
        QuitRequested = false;
        SoundStarted = null;
        Time.Reset();
        Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
    }

    static void Build(string name, LoadSceneMode mode, AsyncOperation op)
    {
        if (!builders.TryGetValue(name, out var build)) { Debug.LogError($"Scene '{name}' is not registered."); op.isDone = true; return; }
        if (mode == LoadSceneMode.Single)
        {
            foreach (var s in scenes.ToArray()) Unload(s);
            foreach (var g in objects.ToArray()) if (g.sd != ddol && !g.asset && g.transform.p == null) Object.Destroy(g);
        }
        var sd = new SceneData { name = name };
        scenes.Add(sd);
        int start = behaviours.Count;
        building = sd;
        build();
        building = null;
        sd.state = 1;
        if (active == null || mode == LoadSceneMode.Single) active = sd;
        foreach (var g in held) g.hold = false;
        held.Clear();
        foreach (var b in behaviours.GetRange(start, behaviours.Count - start)) Sync(b);
        op.isDone = true;
    }

    internal static void Unload(SceneData s)
    {
        foreach (var g in objects.ToArray()) if (g.sd == s && g.transform.p == null) Object.Destroy(g);
        s.state = 2;
        scenes.Remove(s);
        if (active == s) active = scenes.Find(x => x.state == 1);
    }

    internal static void Move(GameObject g, SceneData s, bool asset)
    {
        g.sd = s;
        g.asset = asset;
        foreach (var t in g.transform.kids) Move(t.gameObject, s, asset);
    }

    // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's state.
    internal static void Sync(Component c)
    {
        if (c is not Behaviour b || b.destroyed) return;
        var g = b.gameObject;
        if (!b.awoke && g.activeInHierarchy && !g.asset && !g.hold) { b.awoke = true; Call(b, "Awake"); }
        bool want = b.awoke && b.en && !b.destroyed && g.activeInHierarchy && !g.asset;
        if (want != b.on) { b.on = want; Call(b, want ? "OnEnable" : "OnDisable"); }
        if (!g.activeInHierarchy && b is MonoBehaviour m) m.StopAllCoroutines();
    }

    internal static void Refresh(GameObject g)
    {
        foreach (var c in g.components.ToArray()) Sync(c);
        foreach (var t in g.transform.kids.ToArray()) Refresh(t.gameObject);
    }

    internal static void Destroy(GameObject g)
    {
        g.destroyed = true;
        Refresh(g); // OnDisable across the hierarchy
        KillTree(g);
        g.transform.p?.kids.Remove(g.transform);
    }

    static void KillTree(GameObject g)
    {
        foreach (var c in g.components.ToArray()) Kill(c);
        foreach (var t in g.transform.kids.ToArray()) KillTree(t.gameObject);
        g.destroyed = true;
    }

    internal static void Kill(Component c)
    {
        if (c is Behaviour b)
        {
            if (b.on) { b.on = false; Call(b, "OnDisable"); }
            if (b is MonoBehaviour m) m.StopAllCoroutines();
            if (b.awoke) Call(b, "OnDestroy");
        }
        c.destroyed = true;
    }

    // Calls a message by name (private or public, on the class or its bases); exceptions are logged as in Unity.
    internal static void Call(Behaviour b, string name, object arg = null)
    {
        if (b is not MonoBehaviour) return;
        var k = (b.GetType(), name);
        if (!msgs.TryGetValue(k, out var mi))
        {
            for (var t = k.Item1; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1));
            msgs[k] = mi;
        }
        if (mi == null) return;
        try { mi.Invoke(b, arg == null ? null : new[] { arg }); }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }

    // Runs a coroutine until its next yield; nested routines run at once and resume their parent when done.
    internal static void Run(Coroutine c)
    {
        while (true)
        {
            bool more;
            try { more = c.e.MoveNext(); }
            catch (Exception x) { Debug.LogError(x); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                if (c.waiter is { done: false } w) Run(w);
                return;
            }
            var y = c.e.Current;
            if (y is System.Collections.IEnumerator ie) y = c.owner.StartCoroutine(ie);
            if (y is Coroutine k) { if (k.done) continue; k.waiter = c; }
            c.wait = y;
            c.frame = Time.frameCount;
            if (y is WaitForSeconds s) c.until = Time.time + s.seconds;
            return;
        }
    }

    static void Contacts()
    {
        var cs = behaviours.OfType<Collider2D>().Where(c => c.on).ToArray();
        var now = new HashSet<(Collider2D, Collider2D)>();
        var hits = new List<(Collider2D a, Collider2D b)>();
        for (int i = 0; i < cs.Length; i++)
            for (int j = i + 1; j < cs.Length; j++)
            {
                var (a, b) = (cs[i], cs[j]);
                if (a.gameObject != b.gameObject && Overlap(a, b) && now.Add((a, b)) && !contacts.Contains((a, b))) hits.Add((a, b));
            }
        contacts = now;
        foreach (var (a, b) in hits) { Touch(a, b); Touch(b, a); }
    }

    static bool Overlap(Collider2D a, Collider2D b)
    {
        Vector3 p = a.transform.position, q = b.transform.position;
        return Math.Abs(p.x + a.offset.x - q.x - b.offset.x) < (a.size.x + b.size.x) / 2
            && Math.Abs(p.y + a.offset.y - q.y - b.offset.y) < (a.size.y + b.size.y) / 2;
    }

    static void Touch(Collider2D self, Collider2D other)
    {
        foreach (var m in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
            if (!m.destroyed) Call(m, "OnTriggerEnter2D", other);
    }
}
