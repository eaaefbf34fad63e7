/*
 * Exposes the menu's button clicks as observable streams and fades its canvas group in or out.
 * Each fade first sets input, then runs a DOTween alpha tween that ignores time scale and is
 * killed with the GameObject. A finally block then snaps alpha to the end value, so the panel ends
 * fully hidden or fully shown even when the fade is cancelled.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.UI;
using BeachChaos.Services.UI;

namespace BeachChaos.Menu
{
    public class MainMenuView : UIBaseView
    {
        [Header("Buttons")]
        [SerializeField] private Button _newGameButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _exitButton;

        [Header("Fade Settings")]
        [SerializeField] private float _fadeDuration = 0.25f;

        /// <summary>
        /// Each read builds a new stream from the button. An unassigned button gives an empty
        /// stream that completes at once, so subscribers get no clicks.
        /// </summary>
        public Observable<Unit> OnNewGameClicked =>
            _newGameButton != null ? _newGameButton.OnClickAsObservable() : Observable.Empty<Unit>();

        public Observable<Unit> OnSettingsClicked =>
            _settingsButton != null ? _settingsButton.OnClickAsObservable() : Observable.Empty<Unit>();

        public Observable<Unit> OnExitClicked =>
            _exitButton != null ? _exitButton.OnClickAsObservable() : Observable.Empty<Unit>();

        /// <summary>
        /// The view starts visible and clickable whatever the canvas group's scene settings are.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 1f;
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;
            }
        }

        public async UniTask FadeOutAsync(CancellationToken ct = default)
        {
            if (_canvasGroup != null)
            {
                // Input is cut before the tween so nothing can be clicked while the panel fades
                // away.
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;

                try
                {
                    await _canvasGroup.DOFade(0f, _fadeDuration)
                        .SetUpdate(true)
                        .SetLink(gameObject)
                        .ToUniTask(cancellationToken: ct);
                }
                finally
                {
                    if (_canvasGroup != null)
                    {
                        _canvasGroup.alpha = 0f;
                    }
                }
            }
        }

        public async UniTask FadeInAsync(CancellationToken ct = default)
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 0f;
                // Input comes back at the start of the fade-in, while alpha is still low.
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;

                try
                {
                    await _canvasGroup.DOFade(1f, _fadeDuration)
                        .SetUpdate(true)
                        .SetLink(gameObject)
                        .ToUniTask(cancellationToken: ct);
                }
                finally
                {
                    if (_canvasGroup != null)
                    {
                        _canvasGroup.alpha = 1f;
                    }
                }
            }
        }
    }
}
