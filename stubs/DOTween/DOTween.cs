// Plain stand-in of DOTween (DG.Tweening) for running the game without Unity.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal object target;
        internal float duration;
        internal bool isIndependentUpdate;
        internal AnimationCurve easeCurve;
        internal bool killed;
        private float _elapsed;
        private bool _started;

        internal abstract void Startup();

        internal abstract void Apply(float eased);

        /// <summary>An AnimationCurve over its own time span, or DOTween's default ease (OutQuad).</summary>
        private float Ease(float t)
        {
            if (easeCurve == null) return 1 - (1 - t) * (1 - t);
            Keyframe[] keys = easeCurve.keys;
            return easeCurve.Evaluate(t * (keys.Length > 0 ? keys[keys.Length - 1].time : 1));
        }

        internal void Goto(float elapsed)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }

            _elapsed = elapsed;
            float t = duration > 0 ? Mathf.Min(_elapsed / duration, 1) : 1;
            Apply(Ease(t));
            if (t < 1) return;
            killed = true;
            onComplete?.Invoke();
        }

        internal void Tick() => Goto(_elapsed + (isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime));
    }

    public abstract class Tweener : Tween { }

    /// <summary>Tweens tick once a frame on EngineLoop.AfterUpdate; tweens whose target was destroyed are dropped.</summary>
    public class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.AfterUpdate += Update;
            EngineLoop.Resetting += _tweens.Clear;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add<float, float, FloatOptions>(null, getter, setter, endValue, duration, (start, end, t) => start + (end - start) * t);

        internal static TweenerCore<T1, T2, TOptions> Add<T1, T2, TOptions>(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 end_value,
            float duration, System.Func<T1, T2, float, T1> lerp) where TOptions : struct
        {
            TweenerCore<T1, T2, TOptions> tween = new TweenerCore<T1, T2, TOptions>
            {
                target = target, getter = getter, setter = setter, endValue = end_value, duration = duration, lerp = lerp
            };
            _tweens.Add(tween);
            return tween;
        }

        internal static int Complete(object target)
        {
            int count = 0;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.killed || !ReferenceEquals(tween.target, target)) continue;
                tween.Goto(tween.duration);
                count++;
            }

            _tweens.RemoveAll(tween => tween.killed);
            return count;
        }

        internal static int Kill(object target)
        {
            int count = 0;
            foreach (Tween tween in _tweens)
            {
                if (tween.killed || !ReferenceEquals(tween.target, target)) continue;
                tween.killed = true;
                count++;
            }

            _tweens.RemoveAll(tween => tween.killed);
            return count;
        }

        private static void Update()
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.killed) continue;
                if (tween.target is Object unity_object && unity_object == null) tween.killed = true;
                else tween.Tick();
            }

            _tweens.RemoveAll(tween => tween.killed);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target);

        /// <summary>
        /// complete is ignored, so tweens are only killed, with no jump to the end value and no
        /// onComplete. DOTween completes them first when it is true.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

        /// <summary>
        /// snapping is ignored here and in the move shortcuts below. DOTween rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Add<Vector3, Vector3, VectorOptions>(target, () => target.position, v => target.position = v, endValue, duration,
                (s, e, t) => new Vector3(s.x + (e.x - s.x) * t, s.y + (e.y - s.y) * t, s.z + (e.z - s.z) * t));

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Add<Vector3, Vector3, VectorOptions>(target, () => target.position, v => target.position = v, new Vector3(0, endValue, 0), duration,
                (s, e, t) => { Vector3 v = target.position; v.y = s.y + (e.y - s.y) * t; return v; });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Add<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration,
                (s, e, t) => { Vector3 v = target.localPosition; v.y = s.y + (e.y - s.y) * t; return v; });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Add<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, 0, endValue), duration,
                (s, e, t) => { Vector3 v = target.localPosition; v.z = s.z + (e.z - s.z) * t; return v; });
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
            => DOTween.Add<float, float, FloatOptions>(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration,
                (s, e, t) => s + (e - s) * t);

        public static TweenerCore<float, float, FloatOptions> DOSetFloat(this UnityEngine.Audio.AudioMixer target, string floatName, float endValue, float duration)
            => DOTween.Add<float, float, FloatOptions>(target, () => target.GetFloat(floatName, out float value) ? value : 0, v => target.SetFloat(floatName, v),
                endValue, duration, (s, e, t) => s + (e - s) * t);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T2 endValue;
        internal System.Func<T1, T2, float, T1> lerp;
        private T1 _startValue;

        internal override void Startup() => _startValue = getter();

        internal override void Apply(float eased) => setter(lerp(_startValue, endValue, eased));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }

    public struct VectorOptions { }
}
