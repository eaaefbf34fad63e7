/*
 * Contract for loading a scene by name asynchronously, by default in Single mode, which replaces
 * the loaded scenes.
 */
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;

namespace BeachChaos.Services.SceneManagement
{
    public interface ISceneLoaderService
    {
        UniTask LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single);
    }
}
