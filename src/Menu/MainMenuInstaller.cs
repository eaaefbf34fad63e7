using UnityEngine;
using Zenject;

namespace BeachChaos.Menu
{
    public class MainMenuInstaller : MonoInstaller
    {
        [Header("Views")]
        [SerializeField] private MainMenuView _mainMenuView;
        [SerializeField] private SettingsPopupView _settingsPopupView;

        /// <summary>
        /// Views left empty in the inspector are not bound, but the controller still requires
        /// MainMenuView to resolve.
        /// </summary>
        public override void InstallBindings()
        {
            // 1. Resolve and bind scene-configured MainMenuView instance
            if (_mainMenuView != null)
            {
                Container.BindInstance(_mainMenuView).AsSingle();
            }

            // 2. Resolve and bind Settings Popup View instance
            if (_settingsPopupView != null)
            {
                Container.BindInstance(_settingsPopupView).AsSingle();
            }

            // 3. Bind main menu controller
            Container.BindInterfacesAndSelfTo<MainMenuController>()
                .AsSingle()
                .NonLazy();
        }
    }
}
