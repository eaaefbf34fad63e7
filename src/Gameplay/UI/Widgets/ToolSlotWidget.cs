/*
 * Shows one toolbelt slot with a tool's icon, a hotkey number and a selection state, and animates
 * its scale relative to the rest scale read in Awake. Setup assigns the tool and leaves the slot
 * deselected. SetSelected and PlayUnlockAnimation each kill running transform tweens before
 * starting their own, so two animations never fight over the scale.
 */
using BeachChaos.Gameplay.Tools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class ToolSlotWidget : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private Image _selectionFrame;
        [SerializeField] private TextMeshProUGUI _hotkeyText;
        [SerializeField] private CanvasGroup _canvasGroup;

        private ToolType _toolType;
        public ToolType Type => _toolType;

        /// <summary>
        /// Rest scale that every tween returns to; it stays at one unless Awake reads a non-zero
        /// scale.
        /// </summary>
        private Vector3 _baseScale = Vector3.one;

        private void Awake()
        {
            // A zero scale is not taken as the rest scale, since tweens would then shrink the slot
            // to nothing.
            if (transform.localScale != Vector3.zero)
            {
                _baseScale = transform.localScale;
            }
        }

        public void Setup(ToolType type, int slotIndex, Sprite icon)
        {
            _toolType = type;
            
            if (_hotkeyText != null)
            {
                // Hotkeys are one-based: slotIndex 0 shows "1".
                _hotkeyText.text = $"{slotIndex + 1}";
            }

            if (_iconImage != null)
            {
                if (icon != null)
                {
                    _iconImage.sprite = icon;
                    _iconImage.enabled = true;
                }
                else
                {
                    // With no icon the image is hidden, so it does not show a leftover or blank
                    // sprite.
                    _iconImage.enabled = false;
                }
            }

            SetSelected(false);
        }

        public void SetSelected(bool isSelected)
        {
            if (_selectionFrame != null)
            {
                _selectionFrame.DOKill();
                _selectionFrame.enabled = isSelected;
            }

            transform.DOKill();
            if (isSelected)
            {
                // A scale below 0.8 on x, as while growing from zero during an unlock, continues
                // as a grow with overshoot; a fuller slot snaps to its rest scale and punches by
                // 15%.
                if (transform.localScale.x < 0.8f)
                {
                    transform.DOScale(_baseScale, 0.25f).SetEase(Ease.OutBack);
                }
                else
                {
                    transform.localScale = _baseScale;
                    transform.DOPunchScale(_baseScale * 0.15f, 0.2f, 10, 1f);
                }
            }
            else
            {
                transform.DOScale(_baseScale, 0.15f);
            }
        }

        public void PlayUnlockAnimation()
        {
            transform.DOKill();
            transform.localScale = Vector3.zero;
            // Grows from zero with overshoot; OnComplete pins the scale to its rest value at the
            // end.
            transform.DOScale(_baseScale, 0.35f).SetEase(Ease.OutBack).OnComplete(() => 
            {
                transform.localScale = _baseScale;
            });
        }

        private void OnDestroy()
        {
            // Stops tweens on this object and the frame so none keep running after destruction.
            transform.DOKill();
            if (_selectionFrame != null) _selectionFrame.DOKill();
        }
    }
}
