/*
 * Drives the level state machine from the day/night cycle. Each day start switches to
 * BeachOpenState, and each night start switches to BeachClosingState and then InspectionState.
 * Every event cancels the sequence left from the previous event and starts a new one under a fresh
 * token, so only the latest sequence gets past its cancellation checks. From the second day on,
 * the previous day's audit results are applied to the wallet and reset before the beach opens.
 * Dispose ends both subscriptions and cancels any running sequence.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using R3;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Services.UI;

namespace BeachChaos.Services.LevelState
{
    public sealed class BeachCycleCoordinator : IDisposable
    {
        private readonly IDayNightCycle _dayNightCycle;
        private readonly ILevelStateMachine _levelStateMachine;
        private readonly IBeachAuditService _auditService;
        private readonly IUIService _uiService;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Source for the sequence now running. It is replaced on each event and disposed when a
        /// newer event supersedes it or on Dispose.
        /// </summary>
        private CancellationTokenSource _sequenceCts;
        /// <summary>
        /// False until the first day start, so the first day neither applies nor resets results
        /// from a day that never ran.
        /// </summary>
        private bool _dayHasStarted;
        private bool _disposed;

        public BeachCycleCoordinator(
            IDayNightCycle dayNightCycle,
            ILevelStateMachine levelStateMachine,
            IBeachAuditService auditService,
            IUIService uiService)
        {
            _dayNightCycle = dayNightCycle;
            _levelStateMachine = levelStateMachine;
            _auditService = auditService;
            _uiService = uiService;

            _dayNightCycle.OnDayStarted
                .Subscribe(_ => StartSequence(ct => RunDayStartedAsync(ct)))
                .AddTo(_disposables);

            _dayNightCycle.OnNightStarted
                .Subscribe(_ => StartSequence(ct => RunNightStartedAsync(ct)))
                .AddTo(_disposables);
        }

        /// <summary>
        /// Ignored after Dispose. Cancelling the old source lets a newer event stop an older
        /// sequence at its next check. For example, a day start that arrives while
        /// BeachClosingState is being entered keeps the night sequence from switching to
        /// InspectionState.
        /// </summary>
        private void StartSequence(Func<CancellationToken, UniTask> sequence)
        {
            if (_disposed)
            {
                return;
            }

            _sequenceCts?.Cancel();
            _sequenceCts?.Dispose();
            _sequenceCts = new CancellationTokenSource();
            // Fire-and-forget, so the event handler returns at once while the sequence runs on.
            RunSequenceAsync(sequence, _sequenceCts.Token).Forget();
        }

        /// <summary>
        /// Swallows only cancellation, so a superseded sequence ends quietly. Other exceptions
        /// still reach the forgotten task.
        /// </summary>
        private async UniTask RunSequenceAsync(Func<CancellationToken, UniTask> sequence, CancellationToken ct)
        {
            try
            {
                await sequence(ct);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async UniTask RunDayStartedAsync(CancellationToken ct)
        {
            if (_dayHasStarted)
            {
                _auditService?.ApplyDayResultsToWallet();
                _auditService?.ResetDay();
            }

            _dayHasStarted = true;
            // Checked after the audit step, so a day sequence cancelled here has already applied
            // and reset the results but does not switch state.
            ct.ThrowIfCancellationRequested();
            await _levelStateMachine.SwitchStateAsync<BeachOpenState>();
        }

        private async UniTask RunNightStartedAsync(CancellationToken ct)
        {
            await _levelStateMachine.SwitchStateAsync<BeachClosingState>();
            // Checked between the two switches, so a newer event can stop the move to inspection
            // once closing has been entered.
            ct.ThrowIfCancellationRequested();
            await _levelStateMachine.SwitchStateAsync<InspectionState>();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Set first, so any event that arrives during or after disposal is ignored by
            // StartSequence.
            _disposed = true;
            _sequenceCts?.Cancel();
            _sequenceCts?.Dispose();
            _sequenceCts = null;
            _disposables.Dispose();
        }
    }
}
