// Small replacement for DOTween's shortcut extensions (DG.Tweening: ShortcutExtensions, the UI, Audio and TextMeshPro
// modules), written from its callers in src/. The tween's target is the component, for DOKill.
using System;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Tweens of component properties (DOScale, DOFade, ...) and DOKill by target.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.LerpVector);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// Swings localScale towards start + punch and back, `vibrato` half-swings that shrink to zero; the swings
        /// past the start are scaled by `elasticity`. Ends at the start scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localScale, p =>
            {
                float wave = (float)Math.Sin(Math.PI * vibrato * p) * (1f - p);
                target.localScale = start + punch * (wave < 0f ? wave * Math.Clamp(elasticity, 0f, 1f) : wave);
            })
            { EaseType = Ease.Linear });
        }

        /// <summary>
        /// Moves localPosition by a new random offset of up to `strength` each update (fading out with fadeOut) and ends
        /// back at the start position. vibrato, randomness and snapping are accepted and not modelled.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            Vector3 start = default;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localPosition, p =>
                target.localPosition = p >= 1f ? start : start + DOTween.RandomOffset() * (strength * (fadeOut ? 1f - p : 1f)))
            { EaseType = Ease.Linear });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => Tweener.Create(target, () => target.anchoredPosition.y, v =>
            {
                Vector2 position = target.anchoredPosition;
                position.y = v;
                target.anchoredPosition = position;
            }, endValue, duration, DOTween.LerpFloat);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Create(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.LerpFloat);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => Tweener.Create(target, () => target.volume, v => target.volume = v, endValue, duration, DOTween.LerpFloat);

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => Tweener.Create(target, () => target.color.a, v =>
            {
                Color color = target.color;
                color.a = v;
                target.color = color;
            }, endValue, duration, DOTween.LerpFloat);

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
            => Tweener.Create(target, () => target.color, v => target.color = v, endValue, duration, DOTween.LerpColor);

        /// <summary>Kills the tweens whose target is this component; with complete they first jump to their end.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);
    }
}
