/*
 * Opens the day report popup when inspection begins, if a UI service exists and the popup is
 * registered. Otherwise entering completes at once. Exiting does nothing.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using BeachChaos.Core.StateMachine;
using BeachChaos.Services.UI;
using BeachChaos.Gameplay.UI.Audit;

namespace BeachChaos.Services.LevelState
{
    public class InspectionState : IState
    {
        private readonly IUIService _uiService;

        public InspectionState(IUIService uiService)
        {
            _uiService = uiService;
        }

        public async UniTask EnterAsync(CancellationToken ct = default)
        {
            if (_uiService != null && _uiService.IsPopupRegistered<DayReportPopupView>())
            {
                // Awaited, so EnterAsync finishes only once the report's show animation has ended.
                // The report then stays open.
                await _uiService.OpenPopupAsync<DayReportPopupView>();
            }
        }

        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
