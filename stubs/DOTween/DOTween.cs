// Stand-in for the DOTween tweening library: not the library; a small working replacement written
// from the game's callers. Tweens advance on HostLoop frames in frame time and call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public abstract class Tween
    {
        internal float _duration, _delay, _elapsed;
        internal Ease _ease = Ease.OutQuad;
        internal bool _started, _done, _killed;
        internal object _target;
        internal TweenCallback _onStart, _onComplete, _onUpdate, _onKill;

        protected Tween() { DOTween.Active.Add(this); }

        public bool IsActive() => !_killed;
        public bool IsComplete() => _done;
        public bool IsPlaying() => !_killed && !_done;
        public float Duration() => _duration;

        internal virtual void Begin() { }
        internal abstract void Apply(float time);

        /// <summary>Moves the tween to the given time from its start, firing start, update and complete.</summary>
        internal void Goto(float time)
        {
            if (_done || _killed) return;
            if (!_started) { _started = true; Begin(); DOTween.Safe(_onStart); }
            bool end = time >= _duration - 1e-4f;
            Apply(end ? _duration : time);
            DOTween.Safe(_onUpdate);
            if (end) { _done = true; DOTween.Safe(_onComplete); }
        }

        internal void Advance(float dt)
        {
            _elapsed += dt;
            if (_elapsed >= _delay) Goto(_elapsed - _delay);
            if (_done) Kill();
        }

        public void Kill(bool complete = false)
        {
            if (_killed) return;
            if (complete) Goto(_duration);
            _killed = true;
            DOTween.Active.Remove(this);
            DOTween.Safe(_onKill);
        }

        public void Complete() => Kill(true);
    }

    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> _begin;
        Action<float> _set;

        internal Tweener(Func<Action<float>> begin, float duration, object target)
        {
            _begin = begin;
            _duration = duration;
            _target = target;
        }

        internal static Tweener Make<T>(Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, object target) =>
            new Tweener(() => { var start = get(); return p => set(lerp(start, end, p)); }, duration, target);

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
            _duration = Math.Max(_duration, at + t._delay + t._duration);
            return this;
        }

        public Sequence Append(Tween t) { _lastStart = _duration; return Add(_duration, t); }
        public Sequence Join(Tween t) => Add(_lastStart, t);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t);
        public Sequence AppendInterval(float interval) { _duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => Append(new Tweener(() => _ => { }, 0f, null) { _onComplete = callback });
        public Sequence InsertCallback(float atPosition, TweenCallback callback) => Insert(atPosition, new Tweener(() => _ => { }, 0f, null) { _onComplete = callback });

        internal override void Apply(float time)
        {
            foreach (var (at, t) in _items.ToList())
                if (!_killed && time >= at + t._delay - 1e-4f) t.Goto(time - at - t._delay);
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

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Make(() => getter(), v => setter(v), endValue, duration, (a, b, p) => a + (b - a) * p, null);

        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = Active.Where(t => Equals(t._target, targetOrId)).ToList();
            foreach (var t in found) t.Kill(complete);
            return found.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var all = Active.ToList();
            foreach (var t in all) t.Kill(complete);
            return all.Count;
        }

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
                case Ease.InSine: return 1f - (float)Math.Cos(p * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * p) - 1f);
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1 - (1 - p) * (1 - p) * (1 - p);
                case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : 1 - 4 * (1 - p) * (1 - p) * (1 - p);
                case Ease.InBack: return p * p * ((s + 1) * p - s);
                case Ease.OutBack: { var q = p - 1; return q * q * ((s + 1) * q + s) + 1; }
                case Ease.InOutBack: return p < 0.5f ? Evaluate(Ease.InBack, p * 2) / 2 : 0.5f + Evaluate(Ease.OutBack, p * 2 - 1) / 2;
                default: return 1 - (1 - p) * (1 - p);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t._delay = delay; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t._target = target; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t._onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t._onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t._onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t._onKill = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V(Vector3 a, Vector3 b, float p) => Vector3.LerpUnclamped(a, b, p);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Tweener.Make(() => t.localScale, v => t.localScale = v, endValue, duration, V, t);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweener.Make(() => t.position, v => t.position = v, endValue, duration, V, t);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweener.Make(() => t.localPosition, v => t.localPosition = v, endValue, duration, V, t);
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Tweener.Make(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration, (a, b, p) => a + (b - a) * p, g);
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            Tweener.Make(() => g.alpha, a => g.alpha = a, endValue, duration, (a, b, p) => a + (b - a) * p, g);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            Tweener.Make(() => g.color, c => g.color = c, endValue, duration, (a, b, p) => Color.Lerp(a, b, p), g);
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
    }
}
