using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using R3;

namespace BeachChaos.Core.StateMachine
{
    /// <summary>
    /// Holds states by type and switches between them: the current state's exit is awaited, the
    /// new state is published, then its enter is awaited. A state may switch again from its enter.
    /// </summary>
    public class StateMachine : IDisposable
    {
        private readonly Dictionary<Type, IBaseState> _states = new Dictionary<Type, IBaseState>();
        private readonly ReactiveProperty<IBaseState> _currentState = new ReactiveProperty<IBaseState>(null);

        public ReadOnlyReactiveProperty<IBaseState> CurrentState => _currentState;

        protected void RegisterState<TState>(TState state) where TState : IBaseState
        {
            _states[typeof(TState)] = state;
        }

        public async UniTask SwitchStateAsync<TState>() where TState : class, IState
        {
            var state = await ChangeStateAsync<TState>();
            await state.EnterAsync();
        }

        public async UniTask SwitchStateAsync<TState, TPayload>(TPayload payload) where TState : class, IPayloadedState<TPayload>
        {
            var state = await ChangeStateAsync<TState>();
            await state.EnterAsync(payload);
        }

        private async UniTask<TState> ChangeStateAsync<TState>() where TState : class, IBaseState
        {
            if (!_states.TryGetValue(typeof(TState), out var next))
                throw new InvalidOperationException($"State {typeof(TState).Name} is not registered.");

            if (_currentState.Value != null)
                await _currentState.Value.ExitAsync();

            _currentState.Value = next;
            return (TState)next;
        }

        public virtual void Dispose()
        {
            _currentState.Dispose();
        }
    }
}
