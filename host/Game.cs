// The host: Unity's part of the game and no more. It starts the ProjectContext, loads the first
// scene, steps frames and carries out the typed commands of a run, for Program and the tests alike.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BeachChaos.Infrastructure.Installers;
using BeachChaos.Services.GameState;
using BeachChaos.Services.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Host
{
    /// <summary>
    /// One run of the game: built scenes, a ProjectContext with the ProjectInstaller, the devices
    /// fed from commands, and what the screen and speakers would show.
    /// </summary>
    public sealed class Game
    {
        private bool _isProjectStarted;

        public Game(string playerPrefsPath)
        {
            Engine.Reset();
            // A fixed seed, so that a run of the same commands goes the same way.
            UnityEngine.Random.InitState(1);
            Engine.ResourcesPath = FindResources();
            Engine.PlayerPrefsPath = playerPrefsPath;

            LevelScene.RegisterPrefabs();
            Engine.RegisterScene(MainMenuState.SceneName, () =>
            {
                // The ProjectContext is made with the first scene, so it wakes up with it, before
                // the scene's own context, and starts the game once that scene is active.
                if (!_isProjectStarted)
                    StartProjectContext();
                MainMenuScene.Build();
            });
            Engine.RegisterScene(GameplayState.SceneName, LevelScene.Build);

            var loading = SceneManager.LoadSceneAsync(MainMenuState.SceneName);
            while (!loading.isDone)
                Engine.Step();
            Engine.Step();
        }

        public bool HasQuit => Engine.QuitRequested;

        private void StartProjectContext()
        {
            _isProjectStarted = true;
            var projectObject = new GameObject("ProjectContext");
            UnityEngine.Object.DontDestroyOnLoad(projectObject);
            projectObject.AddComponent<ProjectContext>().Installers = new MonoInstaller[] { projectObject.AddComponent<ProjectInstaller>() };
        }

        private static string FindResources()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, "Resources");
                if (Directory.Exists(path) && File.Exists(Path.Combine(dir.FullName, "BeachChaos.sln")))
                    return path;
            }
            throw new DirectoryNotFoundException("Resources/ not found above " + AppContext.BaseDirectory);
        }

        /// <summary>
        /// Carries out one typed command and returns what it prints.
        /// </summary>
        public string Execute(string line)
        {
            var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                return string.Empty;

            try
            {
                switch (parts[0])
                {
                    case "wait": Engine.Run(Number(parts[1])); return string.Empty;
                    case "press": Press(parts[1]); return string.Empty;
                    case "hold": Hold(parts[1], Number(parts[2])); return string.Empty;
                    case "look": Look(Number(parts[1]), Number(parts[2])); return string.Empty;
                    case "scroll": Scroll(Number(parts[1])); return string.Empty;
                    case "click": return Click(parts[1], parts.Length > 2 ? (int)Number(parts[2]) : 1) ? string.Empty : $"no active button {parts[1]}\n";
                    case "slide": return Slide(parts[1], Number(parts[2])) ? string.Empty : $"no active slider {parts[1]}\n";
                    case "screen": return Screen();
                    case "quit": return string.Empty;
                    default: return $"unknown command: {line}\n";
                }
            }
            catch (IndexOutOfRangeException)
            {
                return $"missing argument: {line}\n";
            }
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public static string ControlPath(string key)
        {
            switch (key)
            {
                case "mouse0": return "<Mouse>/leftButton";
                case "mouse1": return "<Mouse>/rightButton";
                case "esc": return "<Keyboard>/escape";
                case "shift": return "<Keyboard>/leftShift";
                default: return "<Keyboard>/" + key;
            }
        }

        private static void Press(string key)
        {
            Hold(key, 0f);
        }

        /// <summary>
        /// Holds the keys (one, or several joined by +) for the given seconds (at least one frame),
        /// then releases them together.
        /// </summary>
        private static void Hold(string keys, float seconds)
        {
            var paths = keys.Split('+').Select(ControlPath).ToArray();
            foreach (var path in paths)
                InputSystem.SetControl(path, true);
            Engine.Step();
            Engine.Run(Math.Max(0f, seconds - Engine.FrameTime));
            foreach (var path in paths)
                InputSystem.SetControl(path, false);
            Engine.Step();
        }

        private static void Look(float dx, float dy)
        {
            InputSystem.QueueMouseDelta(new Vector2(dx, dy));
            Engine.Step();
        }

        private static void Scroll(float dy)
        {
            InputSystem.QueueScroll(dy);
            Engine.Step();
        }

        /// <summary>
        /// Clicks as a pointer would: enter, down, up, click, exit on the button's (or toggle's)
        /// object; of several with one name, the one-based index picks as `screen` lists them.
        /// </summary>
        private static bool Click(string name, int index)
        {
            var button = Active<Selectable>().Where(b => b.name == name).Skip(index - 1).FirstOrDefault();
            if (button == null)
                return false;

            var eventData = new PointerEventData(EventSystem.current);
            var target = button.gameObject;
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(eventData));
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(eventData));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(eventData));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(eventData));
            Send<IPointerExitHandler>(target, h => h.OnPointerExit(eventData));
            Engine.Step();
            return true;
        }

        /// <summary>
        /// As the event system does, a handler's exception is logged and the others still run.
        /// </summary>
        private static void Send<T>(GameObject target, Action<T> send)
        {
            foreach (var handler in target.GetComponents<T>())
            {
                try
                {
                    send(handler);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        private static bool Slide(string name, float value)
        {
            var slider = Active<Slider>().FirstOrDefault(s => s.name == name && s.IsInteractable());
            if (slider == null)
                return false;

            slider.value = value;
            Engine.Step();
            return true;
        }

        private static T[] Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);
        }

        /// <summary>
        /// What the screen and speakers would show: the scene, open popups, texts, buttons,
        /// sliders and the playing clips.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine($"scene {SceneManager.GetActiveScene().name}, time {Time.time:0.0} s, timeScale {Time.timeScale:0.##}, cursor {Cursor.lockState}");
            text.AppendLine("popups: " + string.Join(", ", Active<UIPopupView>().Where(IsVisible).Select(p => p.name)));
            foreach (var label in Active<TextMeshProUGUI>().Where(t => !string.IsNullOrEmpty(t.text) && IsVisible(t)))
                text.AppendLine($"text {label.name}: {Regex.Replace(label.text, "<[^>]+>", string.Empty).Replace("\n", " / ")}");
            var buttons = Active<Button>();
            foreach (var button in buttons.Where(IsVisible))
            {
                var twins = buttons.Where(b => b.name == button.name).ToList();
                var index = twins.Count > 1 ? $" {twins.IndexOf(button) + 1}" : string.Empty;
                text.AppendLine($"button {button.name}{index}{(button.IsInteractable() ? string.Empty : " (disabled)")}");
            }
            foreach (var slider in Active<Slider>().Where(IsVisible))
                text.AppendLine($"slider {slider.name} = {slider.value:0.##}");
            foreach (var toggle in Active<Toggle>().Where(IsVisible))
                text.AppendLine($"toggle {toggle.name} = {toggle.isOn}");
            var clips = Active<AudioSource>().Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name);
            text.AppendLine("playing: " + string.Join(", ", clips));
            return text.ToString();
        }

        /// <summary>
        /// A faded-out canvas group hides everything under it.
        /// </summary>
        private static bool IsVisible(Component component)
        {
            for (var t = component.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0.01f)
                    return false;
            }
            return true;
        }
    }
}
