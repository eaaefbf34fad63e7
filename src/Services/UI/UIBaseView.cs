/*
 * Base for UI views that fade their CanvasGroup in and out with DOTween on unscaled time, toggling
 * input and the GameObject's active state around each fade. Three empty subclasses tag views as
 * HUD, popup or system kinds.
 */
using UnityEngine;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace BeachChaos.Services.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class UIBaseView : MonoBehaviour
    {
        /// <summary>
        /// Filled from the same object in Awake when not assigned in the Inspector.
        /// RequireComponent makes sure one exists there.
        /// </summary>
        [SerializeField] protected CanvasGroup _canvasGroup;

        protected virtual void Awake()
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        public virtual async UniTask ShowAsync(CancellationToken ct = default)
        {
            // Alpha is reset to 0 so each show fades in from transparent, even if an earlier hide
            // was cut short.
            gameObject.SetActive(true);
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 0f;
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;
                try
                {
                    // SetUpdate(true) runs the fade on unscaled time, so it still plays when
                    // Time.timeScale is 0. SetLink kills it if the GameObject is destroyed, and
                    // cancelling ct kills it too.
                    await _canvasGroup.DOFade(1f, 0.2f)
                        .SetUpdate(true)
                        .SetLink(gameObject)
                        .ToUniTask(TweenCancelBehaviour.Kill, ct);
                }
                finally
                {
                    // Runs on completion, kill or cancellation, so the view does not stay
                    // half-faded. The null check covers a CanvasGroup destroyed along with the
                    // view.
                    if (_canvasGroup != null)
                    {
                        _canvasGroup.alpha = 1f;
                    }
                }
            }
        }

        public virtual async UniTask HideAsync(CancellationToken ct = default)
        {
            if (_canvasGroup != null)
            {
                // Input is switched off before the fade, so the view cannot be clicked while it
                // disappears.
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                try
                {
                    await _canvasGroup.DOFade(0f, 0.15f)
                        .SetUpdate(true)
                        .SetLink(gameObject)
                        .ToUniTask(TweenCancelBehaviour.Kill, ct);
                }
                finally
                {
                    if (_canvasGroup != null)
                    {
                        _canvasGroup.alpha = 0f;
                    }
                }
            }
            // Unity's overloaded equality treats a destroyed object as null, so this skips
            // deactivation when the view was destroyed during the fade.
            if (this != null)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public abstract class UIHudView : UIBaseView
    {
    }

    public abstract class UIPopupView : UIBaseView
    {
    }

    public abstract class UISystemView : UIBaseView
    {
    }
}
