/*
 * Animates a UI button's scale with DOTween as the pointer enters, leaves, presses and releases
 * it, and plays a click sound through an optionally injected audio service. Every scale target is
 * computed from the scale captured in Awake. Each handler kills the tweens running on the
 * transform first, so only one tween drives it at a time.
 */
using BeachChaos.Services.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace BeachChaos.Menu
{
    [RequireComponent(typeof(Button))]
    public class MenuButtonWidget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float _hoverScale = 1.05f;
        [SerializeField] private float _pressScale = 0.95f;
        [SerializeField] private float _duration = 0.15f;
        [SerializeField] private SoundData _clickSound;

        private Button _button;
        private IAudioService _audioService;
        /// <summary>
        /// Fallback base scale, kept if the object starts at zero scale; otherwise Awake overwrites
        /// it.
        /// </summary>
        private Vector3 _originalScale = Vector3.one;
        private bool _isHovered;

        [Inject]
        public void Construct([InjectOptional] IAudioService audioService)
        {
            _audioService = audioService;
        }

        private void Awake()
        {
            // A zero start scale would make every target zero too (0 × 1.05 = 0), so the
            // Vector3.one default is kept instead.
            if (transform.localScale != Vector3.zero)
            {
                _originalScale = transform.localScale;
            }
            
            _button = GetComponent<Button>();
            if (_button != null)
            {
                _button.onClick.AddListener(PlayClickSound);
            }
            
            if (_clickSound == null)
            {
                // Loads a default clip from Resources when the inspector slot is empty; if that
                // also returns null, clicks stay silent.
                _clickSound = Resources.Load<SoundData>("Sound/SoundData_ButtonClick");
            }
        }

        private void PlayClickSound()
        {
            if (_audioService != null && _clickSound != null)
            {
                _audioService.PlaySfx(_clickSound, 1f);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHovered = true;
            transform.DOKill();
            transform.DOScale(_originalScale * _hoverScale, _duration).SetEase(Ease.OutQuad);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHovered = false;
            transform.DOKill();
            transform.DOScale(_originalScale, _duration).SetEase(Ease.OutQuad);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            transform.DOKill();
            // The press shrinks faster than the hover grows: with the defaults it takes 0.15 × 0.7
            // = 0.105 s to reach 0.95 of the base scale.
            transform.DOScale(_originalScale * _pressScale, _duration * 0.7f).SetEase(Ease.OutQuad);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            transform.DOKill();
            // Release returns to the hover scale while the pointer is still over the button, else
            // to the original one; OutBack gives a small overshoot.
            transform.DOScale(_isHovered ? _originalScale * _hoverScale : _originalScale, _duration).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Resets the scale at once, so a button disabled mid-tween does not reappear enlarged or
        /// shrunk.
        /// </summary>
        private void OnDisable()
        {
            transform.DOKill();
            transform.localScale = _originalScale;
        }

        private void OnDestroy()
        {
            transform.DOKill();
            if (_button != null)
            {
                _button.onClick.RemoveListener(PlayClickSound);
            }
        }
    }
}
