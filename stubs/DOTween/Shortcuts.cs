// Replacement for DOTween (DG.Tweening), written for this project: shortcut extensions on Unity components.
using System;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener To(object target, Func<V4> get, Action<V4> set, V4 end, float d) => new Tweener(target, get, set, end, d);
        static V4 V(float x) => new V4(x, 0, 0, 0);
        static V4 V(Vector3 v) => new V4(v.x, v.y, v.z, 0);
        static V4 V(Color c) => new V4(c.r, c.g, c.b, c.a);
        static Vector3 P(V4 v) => new Vector3(v.X, v.Y, v.Z);
        static Color A(Color c, float a) => new Color(c.r, c.g, c.b, a);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            To(r, () => V(r.color.a), v => r.color = A(r.color, v.X), V(endValue), duration);
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            To(g, () => V(g.color.a), v => g.color = A(g.color, v.X), V(endValue), duration);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            To(g, () => V(g.color), v => g.color = new Color(v.X, v.Y, v.Z, v.W), V(endValue), duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            To(t, () => V(t.localScale), v => t.localScale = P(v), V(endValue), duration);
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            To(t, () => V(t.position), v => t.position = P(v), V(endValue), duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            To(t, () => V(t.position.y), v => { var p = t.position; t.position = new Vector3(p.x, v.X, p.z); }, V(endValue), duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            To(t, () => V(t.localPosition.x), v => { var p = t.localPosition; t.localPosition = new Vector3(v.X, p.y, p.z); }, V(endValue), duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            To(t, () => V(t.localPosition.y), v => { var p = t.localPosition; t.localPosition = new Vector3(p.x, v.X, p.z); }, V(endValue), duration);

        public static void DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
    }
}
