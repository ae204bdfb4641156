// Stand-in for the DOTween tweening library: not the library; a small working replacement written
// from the game's callers. Tweens advance on HostLoop frames in frame time and call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutSine, InBack, OutBack }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float _duration, _elapsed;
        internal Ease _ease = Ease.OutQuad;
        internal bool _started, _done, _killed;
        internal TweenCallback _onStart, _onComplete;

        protected Tween() { DOTween.Active.Add(this); }

        internal virtual void Begin() { }
        internal abstract void Apply(float time);

        /// <summary>Moves the tween to the given time from its start, firing start and complete.</summary>
        internal void Goto(float time)
        {
            if (_done || _killed) return;
            if (!_started) { _started = true; Begin(); DOTween.Safe(_onStart); }
            bool end = time >= _duration - 1e-4f;
            Apply(end ? _duration : time);
            if (end) { _done = true; DOTween.Safe(_onComplete); }
        }

        internal void Advance(float dt)
        {
            _elapsed += dt;
            Goto(_elapsed);
            if (_done)
            {
                _killed = true;
                DOTween.Active.Remove(this);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> _begin;
        Action<float> _set;

        internal Tweener(Func<Action<float>> begin, float duration)
        {
            _begin = begin;
            _duration = duration;
        }

        internal static Tweener Make<T>(Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp) =>
            new Tweener(() => { var start = get(); return p => set(lerp(start, end, p)); }, duration);

        internal override void Begin() => _set = _begin();
        internal override void Apply(float time) => _set(DOTween.Evaluate(_ease, _duration <= 0 ? 1f : time / _duration));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        float _lastStart;

        internal Sequence() { _ease = Ease.Linear; }

        Sequence Add(float at, Tween t)
        {
            DOTween.Active.Remove(t);
            _items.Add((at, t));
            _duration = Math.Max(_duration, at + t._duration);
            return this;
        }

        public Sequence Append(Tween t) { _lastStart = _duration; return Add(_duration, t); }
        public Sequence Join(Tween t) => Add(_lastStart, t);
        public Sequence AppendInterval(float interval) { _duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => Append(new Tweener(() => _ => { }, 0f) { _onComplete = callback });

        internal override void Apply(float time)
        {
            foreach (var (at, t) in _items.ToList())
                if (!_killed && time >= at - 1e-4f) t.Goto(time - at);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        static DOTween()
        {
            HostLoop.OnFrame += () => { foreach (var t in Active.ToList()) if (!t._killed) t.Advance(Time.deltaTime); };
            HostLoop.OnReset += () => Active.Clear();
        }

        public static Sequence Sequence() => new Sequence();

        internal static void Safe(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static float Evaluate(Ease ease, float p)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InBack: return p * p * ((s + 1) * p - s);
                case Ease.OutBack: { var q = p - 1; return q * q * ((s + 1) * q + s) + 1; }
                default: return 1 - (1 - p) * (1 - p);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._ease = ease; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t._onStart = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V(Vector3 a, Vector3 b, float p) => Vector3.LerpUnclamped(a, b, p);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Tweener.Make(() => t.localScale, v => t.localScale = v, endValue, duration, V);
        /// <summary>
        /// This stub ignores snapping, unlike DOTween, which rounds the tweened values to whole
        /// numbers when snapping is true. DOLocalMove ignores it in the same way.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweener.Make(() => t.position, v => t.position = v, endValue, duration, V);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweener.Make(() => t.localPosition, v => t.localPosition = v, endValue, duration, V);
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Tweener.Make(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration, (a, b, p) => a + (b - a) * p);
    }
}
