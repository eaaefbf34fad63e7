/*
 * Freezes gameplay while the how-to-play popup is shown and puts back the earlier time scale when
 * it is hidden. Construct registers the view with the UI service on injection, the close button
 * asks the service to close the top popup, and OnDestroy resets the time scale to 1 and
 * unregisters.
 */
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace BeachChaos.Gameplay.UI
{
    public class HowToPlayPopupView : UIPopupView
    {
        [SerializeField] private Button _closeButton;
        
        private IUIService _uiService;
        private float _previousTimeScale = 1f;

        [Inject]
        public void Construct(IUIService uiService)
        {
            _uiService = uiService;
            _uiService?.RegisterPopup<HowToPlayPopupView>(this);
        }

        protected override void Awake()
        {
            base.Awake();

            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(() =>
                {
                    _uiService.CloseTopPopupAsync().Forget();
                });
            }
        }

        public override async UniTask ShowAsync(CancellationToken ct = default)
        {
            Debug.Log("[HowToPlayPopupView] ShowAsync called!");
            // Saved before freezing so HideAsync can restore it; when this popup is opened from
            // PausePopupView the saved value is already 0, so hiding it leaves the game paused
            // under that menu.
            _previousTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            
            await base.ShowAsync(ct);
        }

        public override async UniTask HideAsync(CancellationToken ct = default)
        {
            Time.timeScale = _previousTimeScale;
            await base.HideAsync(ct);
        }

        private void OnDestroy()
        {
            Time.timeScale = 1f;
            _uiService?.UnregisterPopup<HowToPlayPopupView>(this);
        }
    }
}
