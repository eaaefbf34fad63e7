/*
 * Per-level phase machine that cycles through Prep, BeachOpen, BeachClosing and Inspection.
 * Initialize creates the four states through the container and starts in Prep. Its
 * SwitchStateAsync hides the base version. It runs transitions one at a time through a single-slot
 * semaphore, skips a switch to the state already active, and publishes the matching phase before
 * the base switch runs. AdvanceToNextPhase chooses the next state from the published phase and
 * wraps from Inspection back to Prep.
 */
using System;
using System.Threading;
using BeachChaos.Core.StateMachine;
using Cysharp.Threading.Tasks;
using R3;
using Zenject;

namespace BeachChaos.Services.LevelState
{
    public class LevelStateMachine : StateMachine, ILevelStateMachine, IInitializable
    {
        private readonly DiContainer _container;
        /// <summary>
        /// With a capacity of 1, only one transition runs at a time; later requests wait their turn
        /// instead of overlapping exit and enter.
        /// </summary>
        private readonly SemaphoreSlim _transitionGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Starts as Prep before any state is entered. The phase changes before the new state's
        /// EnterAsync, so listeners see the new phase first.
        /// </summary>
        private readonly ReactiveProperty<LevelPhase> _currentPhase = new ReactiveProperty<LevelPhase>(LevelPhase.Prep);

        public ReadOnlyReactiveProperty<LevelPhase> CurrentPhase => _currentPhase;

        public LevelStateMachine(DiContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            RegisterState<PrepState>(_container.Instantiate<PrepState>());
            RegisterState<BeachOpenState>(_container.Instantiate<BeachOpenState>());
            RegisterState<BeachClosingState>(_container.Instantiate<BeachClosingState>());
            RegisterState<InspectionState>(_container.Instantiate<InspectionState>());
            // This call resolves to the gated version declared below, not the base method.
            SwitchStateAsync<PrepState>().Forget();
        }

        /// <summary>
        /// Because this uses new rather than override, only calls made through this class's type
        /// pass through the gate; a call through the base type goes straight to the base switch.
        /// </summary>
        public new async UniTask SwitchStateAsync<TState>() where TState : class, IState
        {
            await _transitionGate.WaitAsync();
            try
            {
                // This check runs inside the gate, so two queued requests for the same state
                // produce one switch; the second finds that state already current and returns.
                if (CurrentState.CurrentValue != null && CurrentState.CurrentValue.GetType() == typeof(TState))
                {
                    return;
                }

                UpdatePhaseByStateType(typeof(TState));
                await base.SwitchStateAsync<TState>();
            }
            finally
            {
                // Releasing in finally frees the gate even when the switch throws, so later
                // transitions are not blocked.
                _transitionGate.Release();
            }
        }

        /// <summary>
        /// The next state is chosen from the phase published at call time, and the switch is
        /// started without awaiting, so callers cannot observe when it finishes.
        /// </summary>
        public void AdvanceToNextPhase()
        {
            switch (_currentPhase.Value)
            {
                case LevelPhase.Prep:
                    SwitchStateAsync<BeachOpenState>().Forget();
                    return;
                case LevelPhase.BeachOpen:
                    SwitchStateAsync<BeachClosingState>().Forget();
                    return;
                case LevelPhase.BeachClosing:
                    SwitchStateAsync<InspectionState>().Forget();
                    return;
                case LevelPhase.Inspection:
                    SwitchStateAsync<PrepState>().Forget();
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// A type that matches none of the four leaves the phase unchanged.
        /// </summary>
        private void UpdatePhaseByStateType(Type stateType)
        {
            if (stateType == typeof(PrepState))
            {
                _currentPhase.Value = LevelPhase.Prep;
                return;
            }

            if (stateType == typeof(BeachOpenState))
            {
                _currentPhase.Value = LevelPhase.BeachOpen;
                return;
            }

            if (stateType == typeof(BeachClosingState))
            {
                _currentPhase.Value = LevelPhase.BeachClosing;
                return;
            }

            if (stateType == typeof(InspectionState))
            {
                _currentPhase.Value = LevelPhase.Inspection;
            }
        }

        public override void Dispose()
        {
            // The base machine is disposed before the gate and the phase property it may still
            // touch.
            base.Dispose();
            _transitionGate.Dispose();
            _currentPhase.Dispose();
        }
    }
}
