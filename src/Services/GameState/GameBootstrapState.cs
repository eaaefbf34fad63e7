/*
 * Chooses the first top-level state at startup. If the active scene is already the gameplay scene
 * it enters gameplay, and otherwise the main menu. Starting the game from the gameplay scene
 * therefore skips the menu.
 */
using System.Threading;
using BeachChaos.Core.StateMachine;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace BeachChaos.Services.GameState
{
    public class GameBootstrapState : IState
    {
        private readonly IGameStateMachine _stateMachine;

        public GameBootstrapState(IGameStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public async UniTask EnterAsync(CancellationToken ct = default)
        {
            if (SceneManager.GetActiveScene().name == GameplayState.SceneName)
            {
                await _stateMachine.SwitchStateAsync<GameplayState>();
            }
            else
            {
                await _stateMachine.SwitchStateAsync<MainMenuState>();
            }
        }

        /// <summary>
        /// There is nothing to undo, because entering this state only redirects.
        /// </summary>
        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
