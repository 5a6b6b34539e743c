// Stand-in for the parts of DOTween (DG.Tweening) that the game's scripts call: each tween moves its value
// from where it is to its end over its duration (by default eased OutQuad, as DOTween does), one step a frame on
// the Engine's frame loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InOutSine }

    public class Tween
    {
        private readonly float _duration;
        private readonly Action<float> _apply;
        private float _elapsed;
        private Ease _ease;

        internal Tween(float duration, Action<float> apply)
        {
            _duration = duration;
            _apply = apply;
            Engine.Jobs.Add(Step);
        }

        private bool Step()
        {
            _elapsed += Time.deltaTime;
            var progress = Math.Min(1, _elapsed / _duration);
            _apply(_ease == Ease.InOutSine ? (1 - MathF.Cos(progress * MathF.PI)) / 2 : 1 - (1 - progress) * (1 - progress));
            return progress >= 1;
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            return new Tween(duration, p => target.localScale = Vector3.Lerp(from, Vector3.one * endValue, p));
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.eulerAngles;
            return new Tween(duration, p => target.eulerAngles = Vector3.Lerp(from, endValue, p));
        }

        public static Tween DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration)
        {
            float done = 0;
            return new Tween(duration, p =>
            {
                target.localRotation = target.localRotation * Quaternion.Euler(byValue * (p - done));
                done = p;
            });
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping)
        {
            var from = target.localPosition.x;
            return new Tween(duration, p => target.localPosition.x = from + (endValue - from) * p);
        }
    }
}
