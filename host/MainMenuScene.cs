// The host's stand-in for the MainMenu scene file: its objects, components and serialized fields.
using BeachChaos.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Host
{
    /// <summary>
    /// The menu canvas with the New Game, Settings and Exit buttons, the settings popup (saved
    /// inactive) and the scene context running MainMenuInstaller.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var canvas = SceneKit.Ui("Canvas", null);
            canvas.AddComponent<Canvas>();

            var menu = SceneKit.Add<MainMenuView>(SceneKit.Ui("MainMenu", canvas.transform));
            foreach (var button in menu.GetComponentsInChildren<Button>(true))
                SceneKit.Add<MenuButtonWidget>(button.gameObject);

            var settings = SceneKit.Add<SettingsPopupView>(SceneKit.Ui("SettingsPopup", canvas.transform));
            settings.gameObject.SetActive(false);

            var context = new GameObject("SceneContext");
            var installer = SceneKit.Add<MainMenuInstaller>(context, "_mainMenuView", menu, "_settingsPopupView", settings);
            context.AddComponent<SceneContext>().Installers = new MonoInstaller[] { installer };
        }
    }
}
