/*
 * Drives the main menu. On Initialize it starts the day music track, registers the optional
 * settings popup with the UI service if none is registered yet, and subscribes to the view's three
 * button streams. New Game stops the music, fades the view out and switches the state machine to
 * gameplay; Settings opens the popup if it is registered; Exit quits the application. Dispose
 * removes the registration, cancels any fade still running and ends the button subscriptions.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using Zenject;
using BeachChaos.Services.GameState;
using BeachChaos.Services.UI;
using BeachChaos.Services.Audio;

namespace BeachChaos.Menu
{
    public class MainMenuController : IInitializable, IDisposable
    {
        private readonly MainMenuView _view;
        private readonly IGameStateMachine _gameStateMachine;
        private readonly IUIService _uiService;
        private readonly IAudioService _audioService;
        private readonly SettingsPopupView _settingsPopupView;
        
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Shared by every StartGameAsync call, so cancelling it in Dispose stops a fade that is
        /// still running.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public MainMenuController(
            MainMenuView view,
            IGameStateMachine gameStateMachine,
            IUIService uiService,
            IAudioService audioService,
            [InjectOptional] SettingsPopupView settingsPopupView = null)
        {
            _view = view;
            _gameStateMachine = gameStateMachine;
            _uiService = uiService;
            _audioService = audioService;
            _settingsPopupView = settingsPopupView;
        }

        public void Initialize()
        {
            // Play Main Menu Music
            var musicMenu = Resources.Load<SoundData>("Sound/SoundData_MusicDay");
            // A missing asset only logs an error, and the menu still works without music.
            if (musicMenu != null)
            {
                _audioService.PlayMusic(musicMenu, 1.0f, true);
            }
            else
            {
                Debug.LogError("[MainMenuController] Missing Resources/Sound/SoundData_MusicDay asset.");
            }

            // 1. Register popup view inside IUIService
            if (_settingsPopupView != null && !_uiService.IsPopupRegistered<SettingsPopupView>())
            {
                // Registration runs only when the service reports no popup of this type yet.
                _uiService.RegisterPopup<SettingsPopupView>(_settingsPopupView);
            }

            // 2. React to UI buttons on main menu
            _view.OnNewGameClicked
                .Subscribe(_ => StartGameAsync().Forget())
                .AddTo(_disposables);

            _view.OnSettingsClicked
                .Subscribe(_ => OpenSettings())
                .AddTo(_disposables);

            _view.OnExitClicked
                .Subscribe(_ => ExitGame())
                .AddTo(_disposables);
        }

        /// <summary>
        /// The music stop is not awaited, so its half-second fade runs alongside the view fade, and
        /// the state switch waits for the view fade to end. A cancellation from Dispose is
        /// swallowed and also skips the state switch.
        /// </summary>
        private async UniTaskVoid StartGameAsync()
        {
            try
            {
                _audioService.StopMusic(0.5f);
                // FadeOutAsync turns off input on the canvas group first, so more New Game clicks
                // during the fade are ignored when a canvas group exists.
                await _view.FadeOutAsync(_cts.Token);
                await _gameStateMachine.SwitchStateAsync<GameplayState>();
            }
            catch (OperationCanceledException) { }
        }

        private void OpenSettings()
        {
            if (_uiService.IsPopupRegistered<SettingsPopupView>())
            {
                _uiService.OpenPopupAsync<SettingsPopupView>().Forget();
            }
            else
            {
                Debug.LogWarning("[MainMenuController] SettingsPopupView is not registered in IUIService.");
            }
        }

        private void ExitGame()
        {
            Application.Quit();
        }

        public void Dispose()
        {
            if (_settingsPopupView != null)
            {
                _uiService.UnregisterPopup<SettingsPopupView>(_settingsPopupView);
            }
            
            // Cancelling before disposing lets a running FadeOutAsync end with
            // OperationCanceledException, which StartGameAsync catches.
            _cts.Cancel();
            _cts.Dispose();
            _disposables.Dispose();
        }
    }
}
