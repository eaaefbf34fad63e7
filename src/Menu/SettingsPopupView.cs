/*
 * Settings popup that mirrors the audio service's master, music and sfx volumes on sliders with
 * percent labels, and the screen's fullscreen state on a toggle. The controls are seeded and
 * hooked up in Construct, once the services are injected. The popup registers itself with the UI
 * service there and unregisters when destroyed.
 */
using BeachChaos.Services.Audio;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using R3;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeachChaos.Menu
{
    public class SettingsPopupView : UIPopupView
    {
        [Header("Audio Sliders")]
        [SerializeField] private Slider _masterSlider;
        [SerializeField] private TextMeshProUGUI _masterPercentText;
        [SerializeField] private Slider _musicSlider;
        [SerializeField] private TextMeshProUGUI _musicPercentText;
        [SerializeField] private Slider _sfxSlider;
        [SerializeField] private TextMeshProUGUI _sfxPercentText;

        [Header("Display")]
        [SerializeField] private Toggle _fullscreenToggle;

        [Header("Controls")]
        [SerializeField] private Button _closeButton;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private IAudioService _audioService;
        private IUIService _uiService;

        [Inject]
        public void Construct(IAudioService audioService, IUIService uiService)
        {
            _audioService = audioService;
            _uiService = uiService;
            _uiService?.RegisterPopup<SettingsPopupView>(this);
            
            BindAudioControls();
            BindDisplayControls();
        }

        protected override void Awake()
        {
            base.Awake();
            if (_closeButton != null)
            {
                // The lambda reads _uiService when clicked, not when it is added, so it uses the
                // injected service even though it is subscribed in Awake.
                _closeButton.onClick.AddListener(() => _uiService.CloseTopPopupAsync().Forget());
            }
        }

        private void BindAudioControls()
        {
            // Without an audio service, none of the sliders are seeded or hooked up.
            if (_audioService == null) return;

            if (_masterSlider != null)
            {
                // Each slider is seeded before its listener is added, so this assignment does not
                // echo the value back to the service.
                _masterSlider.value = _audioService.MasterVolume.Value;
                UpdatePercentText(_masterPercentText, _audioService.MasterVolume.Value);
                
                _masterSlider.onValueChanged.AddListener(v => {
                    _audioService.MasterVolume.Value = v;
                    UpdatePercentText(_masterPercentText, v);
                });
            }

            if (_musicSlider != null)
            {
                _musicSlider.value = _audioService.MusicVolume.Value;
                UpdatePercentText(_musicPercentText, _audioService.MusicVolume.Value);
                
                _musicSlider.onValueChanged.AddListener(v => {
                    _audioService.MusicVolume.Value = v;
                    UpdatePercentText(_musicPercentText, v);
                });
            }

            if (_sfxSlider != null)
            {
                _sfxSlider.value = _audioService.SfxVolume.Value;
                UpdatePercentText(_sfxPercentText, _audioService.SfxVolume.Value);
                
                _sfxSlider.onValueChanged.AddListener(v => {
                    _audioService.SfxVolume.Value = v;
                    UpdatePercentText(_sfxPercentText, v);
                });
            }
        }

        private void BindDisplayControls()
        {
            if (_fullscreenToggle != null)
            {
                _fullscreenToggle.isOn = Screen.fullScreen;
                // Same order as the sliders: the current screen state is set first, then the
                // listener that applies changes is added.
                _fullscreenToggle.onValueChanged.AddListener(isFullscreen => {
                    Screen.fullScreen = isFullscreen;
                });
            }
        }

        private void UpdatePercentText(TextMeshProUGUI label, float value)
        {
            if (label != null)
            {
                // Slider values are treated as fractions: 0.734 becomes 73.4, rounds to 73 and is
                // shown as "73%".
                label.text = $"{Mathf.RoundToInt(value * 100f)}%";
            }
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
            // Unregisters the same instance that Construct registered; the null check covers a
            // popup destroyed before injection.
            _uiService?.UnregisterPopup<SettingsPopupView>(this);
        }
    }
}
