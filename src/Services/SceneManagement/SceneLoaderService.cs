/*
 * Loads a scene by name through Unity's SceneManager and awaits it as a UniTask.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using BeachChaos.Services.UI;

namespace BeachChaos.Services.SceneManagement
{
    public class SceneLoaderService : ISceneLoaderService
    {
        private readonly IUIService _uiService;

        public SceneLoaderService(IUIService uiService)
        {
            _uiService = uiService;
        }

        public async UniTask LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Only a Single load replaces the current scenes. In that case every open popup is
            // hidden and all popup registrations are dropped first, so none points at a view from
            // the outgoing scene. Additive loads leave them alone.
            if (mode == LoadSceneMode.Single)
            {
                await _uiService.CloseAllPopupsAsync();
                _uiService.ClearScenePopups();
            }

            await SceneManager.LoadSceneAsync(sceneName, mode).ToUniTask();
        }
    }
}
