/*
 * Contract for the top-level state machine: an observable current state and async switches to a
 * state type, optionally with a payload.
 */
using R3;
using Cysharp.Threading.Tasks;
using BeachChaos.Core.StateMachine;

namespace BeachChaos.Services.GameState
{
    public interface IGameStateMachine
    {
        ReadOnlyReactiveProperty<IBaseState> CurrentState { get; }
        UniTask SwitchStateAsync<TState>() where TState : class, IState;
        UniTask SwitchStateAsync<TState, TPayload>(TPayload payload) where TState : class, IPayloadedState<TPayload>;
    }
}
