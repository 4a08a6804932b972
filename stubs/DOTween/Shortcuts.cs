// Stand-in for DOTween's shortcut and settings extensions (DG.Tweening): the calls the game makes.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Every ease runs linear here.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Tweens play as soon as they are made.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    internal static class Lerp
    {
        internal static float Float(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        internal static Vector2 Vec2(Vector2 a, Vector2 b, float p)
        {
            return a + (b - a) * p;
        }

        internal static Vector3 Vec3(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }

        // Normalised lerp along the shorter arc.
        internal static Quaternion Quat(Quaternion a, Quaternion b, float p)
        {
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            float x = a.x + (b.x * sign - a.x) * p, y = a.y + (b.y * sign - a.y) * p;
            float z = a.z + (b.z * sign - a.z) * p, w = a.w + (b.w * sign - a.w) * p;
            float len = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion(x / len, y / len, z / len, w / len);
        }

        internal static Tweener To<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            return DOTween.Add(new ValueTweener<T>(target, getter, setter, endValue, duration, lerp));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Lerp.To(target, () => target.position, v => target.position = v, endValue, duration, Lerp.Vec3);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Lerp.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp.Vec3);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Lerp.To(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, duration, Lerp.Float);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Lerp.To(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, duration, Lerp.Float);
        }

        // RotateMode.Fast: each angle turns the short way round.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Lerp.To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, (a, b, p) =>
            {
                Vector3 d = b - a;
                d = new Vector3(ShortAngle(d.x), ShortAngle(d.y), ShortAngle(d.z));
                return a + d * p;
            });
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Lerp.To(target, () => target.localRotation, v => target.localRotation = v, endValue, duration, Lerp.Quat);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Lerp.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp.Vec3);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Moves to endValue while jumping numJumps times jumpPower high (up in local y).
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Tweener jump = Lerp.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, p) =>
            {
                float f = p * numJumps;
                f -= (float)Math.Floor(f);
                if (p >= 1f)
                {
                    f = 0f;
                }
                return Lerp.Vec3(a, b, p) + new Vector3(0f, jumpPower * 4f * f * (1f - f), 0f);
            });
            Sequence s = DOTween.Sequence().Append(jump);
            s.target = target;
            return s;
        }

        // Random offsets in x and y around the start position, shrinking when fadeOut; back at the start when done.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // Vibrato, randomness and snapping are never read here, and a new random offset is
            // drawn each frame. In DOTween, vibrato sets how much the shake vibrates, randomness
            // sets how random it is, and snapping rounds the values to integers.
            return Lerp.To(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, (a, b, p) =>
            {
                if (p >= 1f)
                {
                    return a;
                }
                float r = strength * (fadeOut ? 1f - p : 1f);
                double angle = shakeRandom.NextDouble() * Math.PI * 2;
                return a + new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, 0f);
            });
        }

        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        static readonly System.Random shakeRandom = new System.Random();

        static float ShortAngle(float d)
        {
            d %= 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Lerp.To(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, Lerp.Float);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Lerp.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp.Vec2);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Lerp.To(target, () => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = v;
                target.anchoredPosition = p;
            }, endValue, duration, Lerp.Float);
        }
    }
}
