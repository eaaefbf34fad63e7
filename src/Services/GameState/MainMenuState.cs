/*
 * Top-level menu state. Entering it unlocks the cursor and loads the menu scene in Single mode,
 * which replaces the loaded scenes. The load is skipped when the menu scene is already active.
 */
using System.Threading;
using BeachChaos.Core.StateMachine;
using BeachChaos.Services.SceneManagement;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace BeachChaos.Services.GameState
{
    public class MainMenuState : IState
    {
        public const string SceneName = "MainMenu";

        private readonly ISceneLoaderService _sceneLoader;
        private readonly IUIService _uiService;

        public MainMenuState(ISceneLoaderService sceneLoader, IUIService uiService)
        {
            _sceneLoader = sceneLoader;
            _uiService = uiService;
        }

        public async UniTask EnterAsync(CancellationToken ct = default)
        {
            _uiService.SetCursorLockEnabled(false);

            // Avoids a reload when the game starts from the menu scene.
            if (SceneManager.GetActiveScene().name != SceneName)
            {
                await _sceneLoader.LoadSceneAsync(SceneName, LoadSceneMode.Single);
            }
        }

        /// <summary>
        /// Exit does nothing; the gameplay state's entry locks the cursor again.
        /// </summary>
        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
