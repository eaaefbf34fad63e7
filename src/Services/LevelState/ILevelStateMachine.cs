/*
 * Contract for the in-level state machine: an observable LevelPhase, an async switch to a state,
 * and a step to the next phase.
 */
using R3;
using Cysharp.Threading.Tasks;
using BeachChaos.Core.StateMachine;

namespace BeachChaos.Services.LevelState
{
    public interface ILevelStateMachine
    {
        ReadOnlyReactiveProperty<LevelPhase> CurrentPhase { get; }
        UniTask SwitchStateAsync<TState>() where TState : class, IState;
        void AdvanceToNextPhase();
    }
}
