// Replacement for DOTween (DG.Tweening), written for this project: tweens, sequences, eases and the update driver.
using System;
using System.Collections.Generic;
using UnityEngine;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InQuad, OutQuad, OutBack, OutSine, InExpo }

    public abstract class Tween
    {
        internal object target;
        internal Ease ease;
        internal bool autoKill = true, relative, independent, killed, complete, nested;
        internal TweenCallback onComplete;
        internal float pos;

        internal abstract float Duration { get; }
        internal abstract void Apply(float p); // p: local time, 0..Duration

        internal virtual void Rewind() { complete = false; pos = 0; }

        internal bool Dead => target is UnityEngine.Object o && !o;

        internal void Goto(float p)
        {
            float d = Duration;
            if (p >= d - 1e-4f) p = d; // absorbs float drift of summed frame times
            Apply(p);
            if (p >= d && !complete) { complete = true; onComplete?.Invoke(); }
        }

        internal void Advance(float dt)
        {
            if (complete) return;
            pos = Math.Min(pos + dt, Duration);
            Goto(pos);
            if (complete && autoKill) Kill();
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Goto(Duration);
            killed = true;
            DOTween.tweens.Remove(this);
        }

        public void Restart() { if (!killed) Rewind(); }

    }

    // Tweens one value held as a Vector4 (float in X, Vector3 in XYZ, Color in XYZW).
    public class Tweener : Tween
    {
        readonly Func<V4> get;
        readonly Action<V4> set;
        readonly float duration;
        V4 arg, start, end;
        bool captured;

        internal Tweener(object target, Func<V4> get, Action<V4> set, V4 arg, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.arg = arg; this.duration = duration;
            ease = Ease.OutQuad; // DOTween's default ease for tweeners
            DOTween.Add(this);
            if (duration <= 0) set(arg);
        }

        internal override float Duration => duration;

        internal override void Apply(float p)
        {
            if (!captured) { captured = true; start = get(); end = relative ? start + arg : arg; }
            set(p >= duration ? end : V4.Lerp(start, end, DOTween.Evaluate(ease, p / duration)));
        }

        internal override void Rewind() { base.Rewind(); if (captured) set(start); }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new();
        float end, last;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        internal override float Duration
        {
            get { float d = end; foreach (var i in items) d = Math.Max(d, i.at + i.t.Duration); return d; }
        }

        public Sequence Append(Tween t) => Insert(Duration, t);
        public Sequence Join(Tween t) => Insert(last, t);
        public Sequence AppendInterval(float interval) { end = Duration + interval; return this; }

        Sequence Insert(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.nested = true;
            items.Add((at, t));
            last = at;
            return this;
        }

        // The sequence's ease warps its whole timeline; each child then applies its own ease.
        internal override void Apply(float p)
        {
            float d = Duration, e = d > 0 ? DOTween.Evaluate(ease, p / d) * d : 0;
            for (int i = 0; i < items.Count; i++)
            {
                var (at, t) = items[i];
                if (e >= at && !t.Dead) t.Goto(Math.Min(e - at, t.Duration));
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            for (int i = items.Count - 1; i >= 0; i--) items[i].t.Rewind();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new();
        internal static DOTweenDriver driver;

        internal static void Add(Tween t)
        {
            if (!driver)
            {
                Drop(); // the old driver is gone (e.g. Engine.Reset): its tweens belong to a dead world
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenDriver>();
            }
            tweens.Add(t);
        }

        internal static void Drop()
        {
            foreach (var t in tweens) t.killed = true;
            tweens.Clear();
        }

        // Callbacks may add or kill tweens, so a snapshot is walked.
        internal static void Step(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.nested) continue;
                if (t.Dead) t.Kill();
                else t.Advance(t.independent ? unscaledDt : dt);
            }
        }

        internal static float Evaluate(Ease e, float t)
        {
            if (t >= 1) return 1;
            t = Math.Max(t, 0);
            float u = t - 1;
            return e switch
            {
                Ease.InQuad => t * t,
                Ease.OutQuad => t * (2 - t),
                Ease.OutBack => 1 + u * u * (2.70158f * u + 1.70158f),
                Ease.OutSine => MathF.Sin(t * MathF.PI / 2),
                Ease.InExpo => t == 0 ? 0 : MathF.Pow(2, 10 * t - 10),
                _ => t,
            };
        }

        public static Sequence Sequence() => new Sequence();
        public static void KillAll(bool complete = false) { foreach (var t in tweens.ToArray()) t.Kill(complete); }
        public static void Clear(bool destroy = false) => Drop();
        public static void Kill(object target, bool complete = false)
        {
            foreach (var t in tweens.ToArray()) if (Equals(t.target, target)) t.Kill(complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T Play<T>(this T t) where T : Tween => t; // tweens autoplay and are never paused
    }

    // Lives on the hidden "[DOTween]" object and drives every top-level tween.
    sealed class DOTweenDriver : MonoBehaviour
    {
        void Update() => DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
        void OnDestroy() { if (DOTween.driver == this) DOTween.Drop(); }
    }
}
