/*
 * Re-enables visitor spawning when the beach opens. While a PlayerPrefs flag is unset, it also
 * shows the how-to-play popup once the popup is registered. Exiting does nothing.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using BeachChaos.Core.StateMachine;
using BeachChaos.Services.UI;
using BeachChaos.Gameplay.Visitors;

namespace BeachChaos.Services.LevelState
{
    public class BeachOpenState : IState
    {
        private readonly CheckpointController _checkpointController;
        private readonly IUIService _uiService;

        public BeachOpenState(CheckpointController checkpointController, [InjectOptional] IUIService uiService = null)
        {
            _checkpointController = checkpointController;
            _uiService = uiService;
        }

        public async UniTask EnterAsync(CancellationToken ct = default)
        {
            _checkpointController?.SetSpawningEnabled(true);

            if (_uiService != null && PlayerPrefs.GetInt("BeachChaos_TutorialShown", 0) == 0)
            {
                if (!_uiService.IsPopupRegistered<Gameplay.UI.HowToPlayPopupView>())
                {
                    // The popup may register itself after this state is entered, so waiting one
                    // Update frame gives it a chance. If it is still missing, the flag stays unset
                    // and the tutorial is tried again on the next opening.
                    await UniTask.Yield(PlayerLoopTiming.Update, ct);
                }

                if (_uiService.IsPopupRegistered<Gameplay.UI.HowToPlayPopupView>())
                {
                    // The flag is saved before the popup opens, so the tutorial is not offered
                    // again even if the game quits while it is showing.
                    PlayerPrefs.SetInt("BeachChaos_TutorialShown", 1);
                    PlayerPrefs.Save();
                    // Not awaited, so entering the state does not wait for the popup's show
                    // animation.
                    _uiService.OpenPopupAsync<Gameplay.UI.HowToPlayPopupView>().Forget();
                }
            }
        }

        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
