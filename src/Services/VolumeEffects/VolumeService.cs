/*
 * Blends an optional post-processing volume's weight between 0 and 1 to turn a focus effect on or
 * off. Without a volume, every call does nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;
using DG.Tweening;

namespace BeachChaos.Services.VolumeEffects
{
    public class VolumeService : IVolumeService
    {
        private readonly Volume _focusVolume;
        private Tweener _fadeTween;

        public VolumeService([InjectOptional] Volume focusVolume)
        {
            _focusVolume = focusVolume;
            if (_focusVolume != null)
            {
                // Starts with the effect fully off.
                _focusVolume.weight = 0f;
            }
        }

        public void SetFocus(bool isFocusing, float duration = 0.2f)
        {
            if (_focusVolume == null)
            {
                return;
            }

            // Killing the running tween lets a new call take over from the current weight instead
            // of two tweens fighting. For example, turning focus off halfway through fades from
            // about 0.5 down to 0.
            _fadeTween?.Kill();
            float targetWeight = isFocusing ? 1f : 0f;
            _fadeTween = DOTween.To(() => _focusVolume.weight, x => _focusVolume.weight = x, targetWeight, duration)
                                .SetEase(Ease.OutQuad);
        }
    }
}
