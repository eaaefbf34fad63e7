/*
 * Runs the in-game pause menu: opening it freezes time, closing restores the earlier scale, and
 * its buttons resume, open the how-to-play popup, toggle a settings panel or switch to the main
 * menu state. Three sliders are kept in two-way step with the audio service's master, music and
 * SFX volumes, each paired with a percent label. BindSliders runs in Awake and again on every
 * ShowAsync, so the sliders pick up volume changes made elsewhere. The view registers itself with
 * the UI service on injection and unregisters on destroy.
 */
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BeachChaos.Services.UI;
using BeachChaos.Services.Audio;
using BeachChaos.Services.GameState;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace BeachChaos.Gameplay.UI
{
    public class PausePopupView : UIPopupView
    {
        [Header("Menu Buttons")]
        [SerializeField] private Button _resumeButton;
        [SerializeField] private Button _howToPlayButton;
        [SerializeField] private Button _settingsTabButton;
        [SerializeField] private Button _mainMenuButton;

        [Header("Settings Panel")]
        [SerializeField] private GameObject _settingsPanel;
        [SerializeField] private Slider _masterSlider;
        [SerializeField] private TextMeshProUGUI _masterPercentText;
        [SerializeField] private Slider _musicSlider;
        [SerializeField] private TextMeshProUGUI _musicPercentText;
        [SerializeField] private Slider _sfxSlider;
        [SerializeField] private TextMeshProUGUI _sfxPercentText;

        private IUIService _uiService;
        private IAudioService _audioService;
        private IGameStateMachine _gameStateMachine;
        /// <summary>
        /// Time scale captured on show; kept above zero so closing the menu never leaves the game
        /// frozen.
        /// </summary>
        private float _previousTimeScale = 1f;

        [Inject]
        public void Construct(IUIService uiService, IAudioService audioService, IGameStateMachine gameStateMachine)
        {
            _uiService = uiService;
            _audioService = audioService;
            _gameStateMachine = gameStateMachine;
            _uiService?.RegisterPopup<PausePopupView>(this);
        }

        protected override void Awake()
        {
            base.Awake();

            if (_resumeButton != null)
            {
                _resumeButton.onClick.AddListener(() =>
                {
                    _uiService.CloseTopPopupAsync().Forget();
                });
            }

            if (_howToPlayButton != null)
            {
                _howToPlayButton.onClick.AddListener(() =>
                {
                    // Opens the how-to-play popup only when the service has one registered, so in
                    // a level without it this button does nothing.
                    if (_uiService != null && _uiService.IsPopupRegistered<HowToPlayPopupView>())
                    {
                        _uiService.OpenPopupAsync<HowToPlayPopupView>().Forget();
                    }
                });
            }

            if (_mainMenuButton != null)
            {
                _mainMenuButton.onClick.AddListener(OnMainMenuClicked);
            }

            if (_settingsTabButton != null)
            {
                _settingsTabButton.onClick.AddListener(ToggleSettingsPanel);
            }

            // BindSliders returns at once while the audio service is still null, and ShowAsync
            // binds again later.
            BindSliders();
        }

        public override async UniTask ShowAsync(CancellationToken ct = default)
        {
            _previousTimeScale = Time.timeScale;
            // A saved scale of 0, as when the menu opens over an already paused game, is replaced
            // by 1 so HideAsync resumes normal speed.
            if (_previousTimeScale <= 0f)
            {
                _previousTimeScale = 1f;
            }

            Time.timeScale = 0f;
            BindSliders();
            
            await base.ShowAsync(ct);
        }

        public override async UniTask HideAsync(CancellationToken ct = default)
        {
            // Second guard against a zero scale; for example a saved 0.5 is restored as 0.5, while
            // 0 would be restored as 1.
            Time.timeScale = _previousTimeScale > 0f ? _previousTimeScale : 1f;
            await base.HideAsync(ct);
        }

        private void ToggleSettingsPanel()
        {
            if (_settingsPanel != null)
            {
                _settingsPanel.SetActive(!_settingsPanel.activeSelf);
            }
        }

        private void BindSliders()
        {
            if (_audioService == null)
            {
                return;
            }

            if (_masterSlider != null)
            {
                // Listeners are cleared before the value is set, so seeding the slider from the
                // service does not write back into the service, and repeated binds do not stack
                // handlers.
                _masterSlider.onValueChanged.RemoveAllListeners();
                _masterSlider.value = _audioService.MasterVolume.Value;
                UpdatePercent(_masterPercentText, _masterSlider.value);
                _masterSlider.onValueChanged.AddListener(v =>
                {
                    _audioService.MasterVolume.Value = v;
                    UpdatePercent(_masterPercentText, v);
                });
            }

            if (_musicSlider != null)
            {
                _musicSlider.onValueChanged.RemoveAllListeners();
                _musicSlider.value = _audioService.MusicVolume.Value;
                UpdatePercent(_musicPercentText, _musicSlider.value);
                _musicSlider.onValueChanged.AddListener(v =>
                {
                    _audioService.MusicVolume.Value = v;
                    UpdatePercent(_musicPercentText, v);
                });
            }

            if (_sfxSlider != null)
            {
                _sfxSlider.onValueChanged.RemoveAllListeners();
                _sfxSlider.value = _audioService.SfxVolume.Value;
                UpdatePercent(_sfxPercentText, _sfxSlider.value);
                _sfxSlider.onValueChanged.AddListener(v =>
                {
                    _audioService.SfxVolume.Value = v;
                    UpdatePercent(_sfxPercentText, v);
                });
            }
        }

        private void UpdatePercent(TextMeshProUGUI label, float val)
        {
            if (label != null)
            {
                // Multiplies by 100 and rounds to a whole number; a value of 0.756 gives 75.6,
                // rounded to 76, shown as 76%.
                label.text = string.Format("{0}%", Mathf.RoundToInt(val * 100f));
            }
        }

        private void OnMainMenuClicked()
        {
            // Time scale is reset before the state switch so the next state does not start frozen.
            Time.timeScale = 1f;
            _gameStateMachine.SwitchStateAsync<MainMenuState>().Forget();
        }

        private void OnDestroy()
        {
            // Resets time even if the view is destroyed while open, for example when the scene
            // unloads mid-pause.
            Time.timeScale = 1f;
            _uiService?.UnregisterPopup<PausePopupView>(this);
        }
    }
}
