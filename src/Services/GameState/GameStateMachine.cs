/*
 * Top-level game state machine that Zenject initializes. Initialize creates the three states
 * through the container so their constructor dependencies are injected, registers them, and starts
 * the bootstrap state without awaiting it. The explicit interface members forward to the base
 * machine's current state and switch methods.
 */
using BeachChaos.Core.StateMachine;
using Cysharp.Threading.Tasks;
using R3;
using Zenject;

namespace BeachChaos.Services.GameState
{
    public class GameStateMachine : StateMachine, IGameStateMachine, IInitializable
    {
        private readonly DiContainer _container;

        public GameStateMachine(DiContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            RegisterState<GameBootstrapState>(_container.Instantiate<GameBootstrapState>());
            RegisterState<MainMenuState>(_container.Instantiate<MainMenuState>());
            RegisterState<GameplayState>(_container.Instantiate<GameplayState>());
            // Forget lets the synchronous Initialize start the asynchronous first transition.
            base.SwitchStateAsync<GameBootstrapState>().Forget();
        }

        ReadOnlyReactiveProperty<IBaseState> IGameStateMachine.CurrentState => base.CurrentState;

        UniTask IGameStateMachine.SwitchStateAsync<TState>()
        {
            return base.SwitchStateAsync<TState>();
        }

        UniTask IGameStateMachine.SwitchStateAsync<TState, TPayload>(TPayload payload)
        {
            return base.SwitchStateAsync<TState, TPayload>(payload);
        }
    }
}
