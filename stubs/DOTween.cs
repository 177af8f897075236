// Stand-in for DOTween (DG.Tweening): a small working replacement, written from its callers in
// src/. Tweens run on the engine's frames through a hidden "[DOTween]" manager object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these two eases exist here. DOTween itself offers many more.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        InBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public static class DOTween
    {
        private static DOTweenManager m_manager;

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, Mathf.Lerp);
        }

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        // Kills every tween running on its own (not inside a sequence) whose target is this object.
        public static void Kill(object target)
        {
            if (m_manager == null)
            {
                return;
            }
            foreach (Tween tween in m_manager.Tweens.ToArray())
            {
                if (ReferenceEquals(tween.m_target, target))
                {
                    tween.DoKill();
                }
            }
        }

        // The start value is read when the tween starts, not when it is made.
        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener tweener = new Tweener(target, duration, () => start = getter(), f => setter(lerp(start, endValue, f)));
            Register(tweener);
            return tweener;
        }

        private static void Register(Tween tween)
        {
            if (m_manager == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                m_manager = go.AddComponent<DOTweenManager>();
            }
            tween.m_manager = m_manager;
            m_manager.Tweens.Add(tween);
        }
    }

    internal class DOTweenManager : MonoBehaviour
    {
        public List<Tween> Tweens { get; } = new List<Tween>();

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in Tweens.ToArray())
            {
                if (!tween.m_active || tween.m_sequence != null)
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    tween.DoKill();
                    continue;
                }
                tween.Advance(dt);
            }
            Tweens.RemoveAll(t => !t.m_active || t.m_sequence != null);
        }
    }

    public abstract class Tween
    {
        internal object m_target;
        internal DOTweenManager m_manager;
        internal Sequence m_sequence;
        internal float m_delay;
        internal int m_loops = 1;
        internal LoopType m_loopType = LoopType.Restart;
        internal Ease m_ease = Ease.OutQuad;
        internal bool m_autoKill = true;
        internal TweenCallback m_onComplete;
        internal TweenCallback m_onKill;
        internal bool m_active = true;
        internal bool m_started;
        internal bool m_complete;
        internal bool m_playing = true;
        internal bool m_backwards;
        internal float m_elapsedDelay;
        internal float m_time;

        // One loop's length.
        internal abstract float Duration { get; }

        // Loops of -1 run forever.
        internal float FullDuration
        {
            get { return m_loops < 0 ? float.PositiveInfinity : Duration * m_loops; }
        }

        internal bool Alive
        {
            get { return m_active && m_manager != null; }
        }

        internal bool TargetDestroyed
        {
            get { return m_target is UnityEngine.Object o && o == null; }
        }

        internal abstract void Startup();

        internal abstract void Goto(float time);

        internal void Advance(float dt)
        {
            if (!m_playing)
            {
                return;
            }
            if (m_backwards)
            {
                // Runs back from where it is to the start value; OnComplete never fires this way.
                if (m_started)
                {
                    m_time = Mathf.Max(0f, m_time - dt);
                    Goto(m_time);
                }
                if (m_time <= 0f)
                {
                    m_playing = false;
                }
                return;
            }
            if (m_elapsedDelay < m_delay)
            {
                m_elapsedDelay += dt;
                if (m_elapsedDelay < m_delay)
                {
                    return;
                }
                dt = m_elapsedDelay - m_delay;
            }
            if (!m_started)
            {
                m_started = true;
                Startup();
            }
            m_time = Mathf.Min(m_time + dt, FullDuration);
            Goto(m_time);
            if (m_time >= FullDuration)
            {
                m_complete = true;
                m_playing = false;
                if (m_onComplete != null)
                {
                    m_onComplete();
                }
                if (m_autoKill)
                {
                    DoKill();
                }
            }
        }

        internal void DoKill()
        {
            if (!m_active)
            {
                return;
            }
            m_active = false;
            if (m_onKill != null)
            {
                m_onKill();
            }
        }

        internal void DoPlayBackwards()
        {
            m_backwards = true;
            m_playing = true;
            m_complete = false;
        }
    }

    public class Tweener : Tween
    {
        private readonly float m_duration;
        private readonly Action m_capture;
        private readonly Action<float> m_apply;

        internal Tweener(object target, float duration, Action capture, Action<float> apply)
        {
            m_target = target;
            m_duration = duration;
            m_capture = capture;
            m_apply = apply;
        }

        internal override float Duration
        {
            get { return m_duration; }
        }

        internal override void Startup()
        {
            m_capture();
        }

        internal override void Goto(float time)
        {
            float f = 1f;
            int loop = 0;
            if (m_duration > 0f)
            {
                if (time >= FullDuration)
                {
                    loop = m_loops - 1;
                }
                else
                {
                    loop = (int)(time / m_duration);
                    f = (time - loop * m_duration) / m_duration;
                }
            }
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                f = 1f - f;
            }
            m_apply(Evaluate(f));
        }

        private float Evaluate(float f)
        {
            if (m_ease == Ease.InBounce)
            {
                return 1f - OutBounce(1f - f);
            }
            return f * (2f - f);
        }

        private static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> m_children = new List<Tween>();
        private readonly List<float> m_starts = new List<float>();
        private float m_duration;
        private float m_lastStart;

        internal override float Duration
        {
            get { return m_duration; }
        }

        public Sequence Append(Tween tween)
        {
            return Insert(m_duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(m_lastStart, tween);
        }

        public Sequence Insert(float atTime, Tween tween)
        {
            // From now on only this sequence drives the tween.
            tween.m_sequence = this;
            m_children.Add(tween);
            m_starts.Add(atTime);
            m_lastStart = atTime;
            m_duration = Mathf.Max(m_duration, atTime + tween.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        // Children are visited in insertion order, so an earlier child reaches its end value before a
        // later one on the same target reads its start value.
        internal override void Goto(float time)
        {
            for (int i = 0; i < m_children.Count; i++)
            {
                Tween child = m_children[i];
                float local = time - m_starts[i];
                // Once a child has completed, it is never set again. Playing the sequence
                // backwards leaves it at its end value, whereas DOTween also rewinds nested
                // tweens.
                if (!child.m_active || child.m_complete || local < 0f)
                {
                    continue;
                }
                if (child.TargetDestroyed)
                {
                    child.DoKill();
                    continue;
                }
                if (!child.m_started)
                {
                    child.m_started = true;
                    child.Startup();
                }
                child.m_time = Mathf.Min(local, child.FullDuration);
                child.Goto(child.m_time);
                if (child.m_time >= child.FullDuration)
                {
                    child.m_complete = true;
                    if (child.m_onComplete != null)
                    {
                        child.m_onComplete();
                    }
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.m_loops = loops;
            t.m_loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween
        {
            t.m_autoKill = autoKill;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onKill = action;
            return t;
        }

        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                t.DoKill();
            }
        }

        /// <summary>
        /// A null tween throws here, whereas DOTween's IsActive returns false for null.
        /// </summary>
        public static bool IsActive(this Tween t)
        {
            return t.Alive;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t.Alive)
            {
                t.DoPlayBackwards();
            }
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }

        private class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween m_tween;

            public WaitForTween(Tween tween)
            {
                m_tween = tween;
            }

            public override bool keepWaiting
            {
                get { return m_tween.Alive && !m_tween.m_complete; }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                Vector2.Lerp);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue,
                duration, Mathf.Lerp);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue,
                duration, Mathf.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, v => target.color = v, endValue, duration, Color.Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration,
                Vector3.Lerp);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.position.y, v =>
            {
                Vector3 p = target.position;
                p.y = v;
                target.position = p;
            }, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, duration, Mathf.Lerp);
        }

        private static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}
