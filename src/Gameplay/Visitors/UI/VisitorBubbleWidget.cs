/*
 * Drives a speech bubble above a visitor that faces the camera and plays a pop-in, hold, pop-out
 * cycle. Each Show call cancels any running cycle, sets the icon and text, then starts
 * AnimateLifecycleAsync under a token source linked to the object's destroy token. While the
 * bubble is visible LateUpdate copies the camera's rotation so it reads head-on. Hide and
 * OnDestroy go through CancelCurrentAnimation, which ends both the async cycle and the current
 * scale tween.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace BeachChaos.Gameplay.Visitors.UI
{
    public class VisitorBubbleWidget : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Transform _bubbleRoot;
        [SerializeField] private Image _iconImage;
        [SerializeField] private TextMeshProUGUI _speechText;

        private Transform _cameraTransform;
        /// <summary>
        /// Owns the running cycle; replaced on each ShowBubble and set to null after cancel.
        /// </summary>
        private CancellationTokenSource _animCts;
        private Tween _scaleTween;

        /// <summary>
        /// Starts invisible and at zero scale so nothing shows until the first Show call.
        /// </summary>
        private void Awake()
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 0f;
            }
            if (_bubbleRoot != null)
            {
                _bubbleRoot.localScale = Vector3.zero;
            }
        }

        public void SetCameraTransform(Transform cameraTransform)
        {
            _cameraTransform = cameraTransform;
        }

        private void LateUpdate()
        {
            if (_cameraTransform == null && Camera.main != null)
            {
                _cameraTransform = Camera.main.transform;
            }

            // Rotation is copied only while alpha is above 0.01, so hidden bubbles skip the work.
            if (_cameraTransform != null && _canvasGroup != null && _canvasGroup.alpha > 0.01f)
            {
                transform.rotation = _cameraTransform.rotation;
            }
        }

        public void ShowEmotion(Sprite icon, float duration = 2.5f)
        {
            ShowBubble(icon, string.Empty, duration);
        }

        public void ShowSpeech(string text, float duration = 3f)
        {
            ShowBubble(null, text, duration);
        }

        public void ShowReaction(Sprite icon, string text, float duration = 3f)
        {
            ShowBubble(icon, text, duration);
        }

        public void ShowBubble(Sprite icon, string text, float duration = 3f)
        {
            // Cancelling first lets a new bubble interrupt one mid-animation; the new cycle
            // restarts the scale from zero.
            CancelCurrentAnimation();

            if (_iconImage != null)
            {
                bool hasIcon = icon != null;
                _iconImage.gameObject.SetActive(hasIcon);
                if (hasIcon)
                {
                    _iconImage.sprite = icon;
                }
            }

            if (_speechText != null)
            {
                // Text is cleaned before the emptiness check, so a string made only of emojis
                // hides the text object.
                string cleanText = CleanText(text);
                bool hasText = !string.IsNullOrEmpty(cleanText);
                _speechText.gameObject.SetActive(hasText);
                if (hasText)
                {
                    _speechText.text = cleanText;
                }
            }

            // Linking to destroyCancellationToken also stops the cycle if the object is destroyed.
            _animCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            AnimateLifecycleAsync(duration, _animCts.Token).Forget();
        }

        public void Hide()
        {
            CancelCurrentAnimation();
            
            if (_bubbleRoot != null)
            {
                // Shrinks over 0.15 s and zeroes alpha only when the tween completes; a later Show
                // kills this tween without running its OnComplete.
                _scaleTween = _bubbleRoot.DOScale(0f, 0.15f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    if (_canvasGroup != null)
                    {
                        _canvasGroup.alpha = 0f;
                    }
                });
            }
            else if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 0f;
            }
        }

        private async UniTaskVoid AnimateLifecycleAsync(float duration, CancellationToken ct)
        {
            try
            {
                if (_canvasGroup != null)
                {
                    _canvasGroup.alpha = 1f;
                }

                if (_bubbleRoot != null)
                {
                    _bubbleRoot.localScale = Vector3.zero;
                    _scaleTween = _bubbleRoot.DOScale(1f, 0.25f).SetEase(Ease.OutBack);
                    // Awaiting with the token means a cancel during pop-in exits through the
                    // catch, leaving scale and alpha as they were.
                    await _scaleTween.ToUniTask(cancellationToken: ct);
                }

                // Hold time is the duration argument, for example 3 s for ShowSpeech, counted
                // after the 0.25 s pop-in.
                await UniTask.Delay(System.TimeSpan.FromSeconds(duration), cancellationToken: ct);

                if (_bubbleRoot != null)
                {
                    _scaleTween = _bubbleRoot.DOScale(0f, 0.2f).SetEase(Ease.InBack);
                    await _scaleTween.ToUniTask(cancellationToken: ct);
                }

                if (_canvasGroup != null)
                {
                    _canvasGroup.alpha = 0f;
                }
            }
            catch (System.OperationCanceledException)
            {
            }
        }

        private void CancelCurrentAnimation()
        {
            if (_animCts != null)
            {
                try
                {
                    if (!_animCts.IsCancellationRequested)
                    {
                        _animCts.Cancel();
                    }
                    // Disposed right after cancel; the catches swallow any failure and the finally
                    // block always leaves the field null.
                    _animCts.Dispose();
                }
                catch (System.ObjectDisposedException)
                {
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    _animCts = null;
                }
            }

            if (_scaleTween != null && _scaleTween.IsActive())
            {
                // Kill(false) stops the tween without jumping to its end, so the scale stays
                // wherever the tween left it.
                _scaleTween.Kill(false);
                _scaleTween = null;
            }
        }

        private void OnDestroy()
        {
            CancelCurrentAnimation();
        }

        /// <summary>
        /// Removes surrogate pairs (such as emojis) and characters in the range U+2000-U+2BFF,
        /// which TextMeshPro may not render, then trims the result.
        /// </summary>
        private static string CleanText(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var sb = new System.Text.StringBuilder(input.Length);
            for (int i = 0; i < input.Length; i++)
            {
                // A high surrogate followed by a low one drops both chars; a lone surrogate of
                // either kind is dropped alone.
                if (char.IsSurrogate(input[i]))
                {
                    if (char.IsHighSurrogate(input[i]) && i + 1 < input.Length && char.IsLowSurrogate(input[i + 1]))
                    {
                        i++; // skip the low surrogate
                    }
                    continue;
                }

                char c = input[i];
                // For example a 0x2600 character is skipped, while 0x1FFF and 0x2C00 are kept.
                if (c >= 0x2000 && c <= 0x2BFF)
                {
                    continue;
                }

                sb.Append(c);
            }

            // Trim removes spaces left at either end once dropped characters are gone.
            return sb.ToString().Trim();
        }
    }
}
