// Stand-in for DOTween (DG.Tweening): the tweens the game starts (DOFade on an Image, DOLocalMove,
// DOLocalMoveY and DOScale on a Transform) with their settings (OnComplete, SetEase, SetLoops, id)
// and DOTween.Kill. They run on the stand-in engine's frames: a tween takes its start value when
// it is first updated, in the frame after the one it was made in, advances by game time each frame
// (EngineHost.LateFrame), calls OnComplete when done, and stops once its target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        public object id;

        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal bool killed;

        private readonly int m_CreatedFrame = Time.frameCount;
        private bool m_Started;
        private double m_Elapsed;

        internal abstract bool TargetAlive();
        internal abstract void Capture();
        internal abstract void Apply(float progress);

        /// <summary>Advances by dt; true when the tween has ended (completed or its target gone).</summary>
        internal bool Step(float dt)
        {
            if (!TargetAlive())
            {
                return true;
            }
            if (Time.frameCount <= m_CreatedFrame)
            {
                return false;
            }
            if (!m_Started)
            {
                m_Started = true;
                Capture();
            }
            m_Elapsed += dt;
            // Game time is summed from float steps, so a finish within a hair counts.
            const double slack = 1e-5;
            bool finite = loops >= 0;
            int cycles = loops == 0 ? 1 : loops;
            if (duration <= 0f || (finite && m_Elapsed >= (double)duration * cycles - slack))
            {
                bool backward = loopType == LoopType.Yoyo && (cycles - 1) % 2 == 1;
                Apply(backward ? 0f : 1f);
                return true;
            }
            int cycle = (int)Math.Floor((m_Elapsed + slack) / duration);
            float t = (float)Math.Max(0.0, (m_Elapsed - (double)cycle * duration) / duration);
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                Apply(Eased(1f - t));
            }
            else
            {
                Apply(Eased(t));
            }
            return false;
        }

        private float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                default:
                    return t * (2f - t);
            }
        }

        internal static float Lerp(float from, float to, float p)
        {
            return from + (to - from) * p;
        }
    }

    /// <summary>A tween of one value of a target, from the value it has when the tween starts.</summary>
    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object m_Target;
        private readonly Action m_Capture;
        private readonly Action<float> m_Apply;

        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            m_Target = target;
            this.duration = duration;
            m_Capture = capture;
            m_Apply = apply;
            DOTween.Add(this);
        }

        internal override bool TargetAlive() { return m_Target != null; }
        internal override void Capture() { m_Capture(); }
        internal override void Apply(float progress) { m_Apply(progress); }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.LateFrame += Update;
            EngineHost.Resetting += tweens.Clear;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        /// <summary>Stops every tween with this id, where it is, without OnComplete; returns how many.</summary>
        public static int Kill(object id)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (Equals(tween.id, id))
                {
                    tween.killed = true;
                    tweens.Remove(tween);
                    count++;
                }
            }
            return count;
        }

        /// <summary>One frame for every tween, in the order they were made; an exception in OnComplete is logged.</summary>
        private static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                bool ended;
                bool failed = false;
                try
                {
                    ended = tween.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    ended = failed = true;
                }
                if (!ended)
                {
                    continue;
                }
                tween.killed = true;
                tweens.Remove(tween);
                if (!failed && tween.onComplete != null && tween.TargetAlive())
                {
                    try
                    {
                        tween.onComplete();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 repeats forever; Yoyo plays every other cycle backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Tweens the colour's alpha; the other channels stay as they are.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.color.a,
                p =>
                {
                    Color c = target.color;
                    c.a = Tween.Lerp(from, endValue, p);
                    target.color = c;
                });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration,
                () => from = target.localPosition,
                p => target.localPosition = new Vector3(Tween.Lerp(from.x, endValue.x, p),
                    Tween.Lerp(from.y, endValue.y, p), Tween.Lerp(from.z, endValue.z, p)));
        }

        /// <summary>Tweens localPosition.y; x and z stay as they are.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localPosition.y,
                p =>
                {
                    Vector3 v = target.localPosition;
                    target.localPosition = new Vector3(v.x, Tween.Lerp(from, endValue, p), v.z);
                });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.one;
            return new Tweener(target, duration,
                () => from = target.localScale,
                p => target.localScale = new Vector3(Tween.Lerp(from.x, endValue.x, p),
                    Tween.Lerp(from.y, endValue.y, p), Tween.Lerp(from.z, endValue.z, p)));
        }
    }
}
