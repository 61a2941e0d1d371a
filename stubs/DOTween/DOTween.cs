// Stands in for DOTween (DG.Tweening): the game's tweens, run on the stand-in engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Linear and OutQuad of DOTween's many eases exist here, and Step applies OutQuad to
    /// every value but Linear; OutQuad is the default here, as it is in DOTween.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    /// <summary>
    /// DOTween's Incremental loop type is not offered here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    // Takes its start value when first updated, in the frame after it was made, then advances by
    // game time each frame; stops without OnComplete once its target is destroyed.
    public abstract class Tween
    {
        public object id;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;

        private readonly UnityEngine.Object m_Target;
        private readonly float m_Duration;
        private readonly Action m_Start;
        private readonly Action<float> m_Apply;
        private readonly int m_Frame = Time.frameCount;
        private bool m_Started;
        private double m_Elapsed;

        internal Tween(UnityEngine.Object target, float duration, Action start, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Start = start;
            m_Apply = apply;
            DOTween.tweens.Add(this);
        }

        internal void Step()
        {
            if (m_Target == null)
            {
                DOTween.tweens.Remove(this);
                return;
            }
            if (Time.frameCount <= m_Frame)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                m_Start();
            }
            m_Elapsed += Time.deltaTime;
            // The slack lets float frame steps that add up to the duration finish it.
            double cycles = m_Elapsed / m_Duration;
            int count = Math.Max(loops, 1);
            bool done = loops >= 0 && cycles + 1e-5 >= count;
            int cycle = done ? count - 1 : (int)(cycles + 1e-5);
            float t = done ? 1f : (float)Math.Max(0, cycles - cycle);
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                t = 1f - t;
            }
            if (done)
            {
                DOTween.tweens.Remove(this);
            }
            m_Apply(ease == Ease.Linear ? t : t * (2f - t));
            if (done && onComplete != null)
            {
                onComplete();
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action start, Action<float> apply)
            : base(target, duration, start, apply) { }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.LateFrame += () =>
            {
                foreach (Tween tween in tweens.ToArray())
                {
                    if (tweens.Contains(tween))
                    {
                        EngineHost.Guard(tween.Step);
                    }
                }
            };
            EngineHost.Resetting += tweens.Clear;
        }

        // Stops the tweens with this id where they are, without OnComplete.
        public static int Kill(object id) => tweens.RemoveAll(t => Equals(t.id, id));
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

        // loops -1 repeats forever; Yoyo plays every other cycle backwards.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.color.a, p =>
            {
                Color c = target.color;
                c.a = Mathf.Lerp(from, endValue, p);
                target.color = c;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localPosition,
                p => target.localPosition = Vector3.Lerp(from, endValue, p));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.localPosition.y, p =>
            {
                Vector3 v = target.localPosition;
                v.y = Mathf.Lerp(from, endValue, p);
                target.localPosition = v;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = Vector3.Lerp(from, endValue, p));
        }
    }
}
