// Stand-in for DOTween's core (DG.Tweening): tweens, sequences and the manager, driven by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Only the eases the game names; every ease runs linear here.
    public enum Ease
    {
        Linear = 1,
        OutCubic = 9,
        InExpo = 17,
        InOutExpo = 19,
        InBack = 26,
        OutBack = 27,
        OutBounce = 30
    }

    public enum LoopType
    {
        Restart = 0,
        Yoyo = 1
    }

    public abstract class Tween
    {
        // Completion is checked with this margin, so 30 frames of 1/60 s end a 0.5 s tween.
        internal const float Epsilon = 0.0001f;

        internal UnityEngine.Object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal bool started;
        internal bool completed;
        internal bool killed;

        // Delay plus every loop; endless loops never end.
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * Math.Max(loops, 1); }
        }

        internal bool TargetDestroyed
        {
            get { return (object)target != null && target == null; }
        }

        // Reads the start values when the tween starts (after its delay).
        internal virtual void Startup()
        {
        }

        // Applies the state at fraction p (0..1) of one loop.
        internal abstract void Apply(float p);

        // Moves the tween to `time` seconds after it was created (delay included).
        // Returns true once it has ended (or was killed, or its target is gone).
        internal bool Seek(float time)
        {
            if (killed)
            {
                return true;
            }
            if (TargetDestroyed)
            {
                killed = true;
                return true;
            }
            if (time < delay - Epsilon)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
                Call(onStart);
                if (killed)
                {
                    return true;
                }
            }
            float full = FullDuration;
            bool done = time >= full - Epsilon;
            float local = Math.Max(0f, time - delay);
            int cycle = 0;
            float p = 1f;
            if (done)
            {
                cycle = Math.Max(loops, 1) - 1;
            }
            else if (duration > 0f)
            {
                cycle = (int)(local / duration);
                p = local / duration - cycle;
            }
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                p = 1f - p;
            }
            Apply(p);
            if (killed)
            {
                return true;
            }
            if (done && !completed)
            {
                completed = true;
                Call(onComplete);
            }
            return done;
        }

        // Called once a frame for tweens that run on their own.
        internal bool Update(float dt)
        {
            elapsed += dt;
            return Seek(elapsed);
        }

        // Like DOTween's safe mode: an error inside a callback is logged and the tweens go on.
        static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value, read through `getter` at start and written through `setter`.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;

        internal ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float p)
        {
            setter(lerp(startValue, endValue, p));
        }
    }

    // Appended tweens run one after another; the sequence stops when one of their targets is gone.
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();

        internal void Add(Tween t)
        {
            DOTween.active.Remove(t);
            items.Add(t);
            duration += t.FullDuration;
        }

        internal override void Apply(float p)
        {
            float time = p * duration;
            float offset = 0f;
            foreach (Tween t in items)
            {
                if (time < offset - Epsilon)
                {
                    break;
                }
                if (t.TargetDestroyed)
                {
                    killed = true;
                    return;
                }
                t.Seek(Math.Min(time - offset, t.FullDuration));
                offset += t.FullDuration;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            // Subscribing again after removing keeps one hook, also after an engine reset.
            EngineHost.Tweens -= Update;
            EngineHost.Tweens += Update;
            return t;
        }

        internal static int Kill(UnityEngine.Object target)
        {
            int count = 0;
            if ((object)target == null)
            {
                return count;
            }
            foreach (Tween t in active.ToArray())
            {
                if ((object)t.target == (object)target && !t.killed)
                {
                    t.killed = true;
                    active.Remove(t);
                    count++;
                }
            }
            return count;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in active.ToArray())
            {
                if (t.Update(dt))
                {
                    active.Remove(t);
                }
            }
        }
    }
}
