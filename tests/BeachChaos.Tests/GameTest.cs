using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeachChaos.Host;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeachChaos.Tests
{
    /// <summary>
    /// Starts the game the way the host does, with a PlayerPrefs file of the test's own, and
    /// collects the errors it logs.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly string _prefsPath = Path.Combine(Path.GetTempPath(), "beachchaos-" + Guid.NewGuid().ToString("N") + ".json");
        protected readonly List<string> Errors = new List<string>();
        protected Game Game;

        protected GameTest()
        {
            Application.logMessageReceived += OnLog;
            Game = new Game(_prefsPath);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
                Errors.Add(condition);
        }

        /// <summary>
        /// Starts the game again on the same PlayerPrefs, as a second run would.
        /// </summary>
        protected void Restart()
        {
            Game = new Game(_prefsPath);
        }

        protected void Run(params string[] commands)
        {
            foreach (var command in commands)
                Game.Execute(command);
        }

        protected void StartLevel()
        {
            Run("click NewGameButton", "wait 3");
        }

        /// <summary>
        /// New game, with the how-to-play popup of a first start closed and faded out.
        /// </summary>
        protected void EnterLevel()
        {
            StartLevel();
            Run("click CloseButton", "wait 0.5");
        }

        /// <summary>
        /// A visible text as `screen` shows it, or null.
        /// </summary>
        protected string Text(string name)
        {
            var line = Game.Screen().Split('\n').FirstOrDefault(l => l.StartsWith($"text {name}: "));
            return line?.Substring(name.Length + 7);
        }

        protected static T Resolve<T>()
        {
            return UnityEngine.Object.FindObjectsByType<SceneContext>(FindObjectsSortMode.None)[0].Container.Resolve<T>();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.Reset();
            File.Delete(_prefsPath);
        }
    }
}
