/*
 * Top-level play state. Entering it locks the cursor and loads the gameplay scene in Single mode,
 * which replaces the loaded scenes. The load is skipped when that scene is already active, as it
 * is when the game starts from it.
 */
using System.Threading;
using BeachChaos.Core.StateMachine;
using BeachChaos.Services.SceneManagement;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace BeachChaos.Services.GameState
{
    public class GameplayState : IState
    {
        public const string SceneName = "SampleScene";

        private readonly ISceneLoaderService _sceneLoader;
        private readonly IUIService _uiService;

        public GameplayState(ISceneLoaderService sceneLoader, IUIService uiService)
        {
            _sceneLoader = sceneLoader;
            _uiService = uiService;
        }

        public async UniTask EnterAsync(CancellationToken ct = default)
        {
            _uiService.SetCursorLockEnabled(true);

            // Comparing with the active scene keeps the bootstrap path from reloading the scene it
            // is already in.
            if (SceneManager.GetActiveScene().name != SceneName)
            {
                await _sceneLoader.LoadSceneAsync(SceneName, LoadSceneMode.Single);
            }
        }

        /// <summary>
        /// Exit does nothing; the main menu's entry unlocks the cursor again.
        /// </summary>
        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
