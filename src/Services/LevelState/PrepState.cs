/*
 * Entering the prep phase turns off checkpoint spawning and opens the how-to-play popup on first
 * run only. A PlayerPrefs flag records that the tutorial was shown. It is saved before the popup
 * opens, so the popup does not appear again. If the popup view is not registered yet, one Update
 * frame is awaited before checking again. If it is still missing, the flag stays unset and a later
 * entry tries again.
 */
using System.Threading;
using BeachChaos.Core.StateMachine;
using BeachChaos.Gameplay.UI;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace BeachChaos.Services.LevelState
{
    public class PrepState : IState
    {
        private const string TutorialShownKey = "BeachChaos_TutorialShown";

        private readonly CheckpointController _checkpointController;
        private readonly IUIService _uiService;

        /// <summary>
        /// The UI service is optional and may be null, in which case the tutorial is skipped. The
        /// checkpoint controller is null-checked at use.
        /// </summary>
        public PrepState(CheckpointController checkpointController, [InjectOptional] IUIService uiService = null)
        {
            _checkpointController = checkpointController;
            _uiService = uiService;
        }

        public async UniTask EnterAsync(CancellationToken ct = default)
        {
            _checkpointController?.SetSpawningEnabled(false);

            // A missing key reads as 0, which means the tutorial has not been shown.
            int tutorialShown = PlayerPrefs.GetInt(TutorialShownKey, 0);
            Debug.Log($"[PrepState] EnterAsync. uiService={_uiService != null}, pref={tutorialShown}");

            if (_uiService != null && tutorialShown == 0)
            {
                if (!_uiService.IsPopupRegistered<HowToPlayPopupView>())
                {
                    Debug.Log("[PrepState] HowToPlay not registered yet, yielding...");
                    // A cancelled token makes this yield throw, which ends the entry before the
                    // popup opens.
                    await UniTask.Yield(PlayerLoopTiming.Update, ct);
                }

                bool isRegistered = _uiService.IsPopupRegistered<HowToPlayPopupView>();
                Debug.Log($"[PrepState] HowToPlay isReg={isRegistered}");

                if (isRegistered)
                {
                    PlayerPrefs.SetInt(TutorialShownKey, 1);
                    PlayerPrefs.Save();
                    Debug.Log("[PrepState] Calling OpenPopupAsync for HowToPlay!");
                    // The popup is not awaited, so EnterAsync returns, and the state switch
                    // completes, while the popup is still open.
                    _uiService.OpenPopupAsync<HowToPlayPopupView>().Forget();
                }
            }
        }

        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
