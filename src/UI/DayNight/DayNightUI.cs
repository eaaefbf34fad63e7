/*
 * Shows the current day phase and a countdown by subscribing to the day/night cycle's phase and
 * remaining time. A phase change recolours the label; after the first change it also punches the
 * label's scale, plays a sound and redraws the timer at once. By day the timer shows minutes and
 * seconds and pulses red in the last 30 seconds; by night it shows a fixed instruction. The
 * subscriptions end when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using R3;
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Services.Audio;
using DG.Tweening;

namespace BeachChaos.UI.DayNight
{
    public class DayNightUI : MonoBehaviour, System.IDisposable
    {
        [SerializeField] private TextMeshProUGUI _phaseText;
        [SerializeField] private TextMeshProUGUI _timerText;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private SoundData _phaseChangeSound;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private IDayNightCycle _dayNightCycle;
        private IAudioService _audioService;
        /// <summary>
        /// The first phase received is drawn without the punch or sound. Later changes get both.
        /// </summary>
        private bool _isFirstPhase = true;

        [Inject]
        public void Construct(IDayNightCycle dayNightCycle, [InjectOptional] IAudioService audioService)
        {
            _dayNightCycle = dayNightCycle;
            _audioService = audioService;

            _dayNightCycle.CurrentPhase
                .Subscribe(OnPhaseChanged)
                .AddTo(_disposables);

            _dayNightCycle.TimeRemaining
                .Subscribe(OnTimeChanged)
                .AddTo(_disposables);

            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 1f;
            }
        }

        private void OnPhaseChanged(DayPhase phase)
        {
            if (_phaseText != null)
            {
                _phaseText.text = phase == DayPhase.Day ? "День" : "Ночь";
                // Day uses a warm yellow label and night a light blue.
                _phaseText.color = phase == DayPhase.Day ? new Color(1f, 0.9f, 0.4f) : new Color(0.4f, 0.6f, 1f);

                if (!_isFirstPhase)
                {
                    // Killing any running punch and resetting the scale first keeps quick
                    // successive changes from compounding the scale.
                    _phaseText.transform.DOKill();
                    _phaseText.transform.localScale = Vector3.one;
                    _phaseText.transform.DOPunchScale(Vector3.one * 0.25f, 0.35f, 10, 1f);
                    if (_audioService != null && _phaseChangeSound != null)
                    {
                        _audioService.PlaySfx(_phaseChangeSound, 1f);
                    }
                }
            }

            _isFirstPhase = false;
            // The timer text depends on the phase, so it is redrawn now rather than on the next
            // time update.
            OnTimeChanged(_dayNightCycle.TimeRemaining.CurrentValue);
        }

        private void OnTimeChanged(float timeRemaining)
        {
            if (_timerText == null)
            {
                return;
            }

            if (_dayNightCycle.CurrentPhase.CurrentValue == DayPhase.Day)
            {
                // For example, 125.7 seconds gives 2 minutes and floor(5.7) = 5 seconds, shown as
                // 02:05.
                int minutes = Mathf.FloorToInt(timeRemaining / 60f);
                int seconds = Mathf.FloorToInt(timeRemaining % 60f);
                _timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);

                if (timeRemaining <= 30f)
                {
                    // The colour changes only when this callback runs. sin(time * 6) completes a
                    // cycle in about 1.05 s, and mapping it to t in [0, 1] moves the colour
                    // between white and red.
                    float t = (Mathf.Sin(Time.time * 6f) + 1f) * 0.5f;
                    _timerText.color = Color.Lerp(Color.white, new Color(1f, 0.25f, 0.25f), t);
                }
                else
                {
                    _timerText.color = Color.white;
                }
            }
            else
            {
                _timerText.text = "Рубильник: начать день";
                _timerText.color = Color.white;
            }
        }

        private void OnDestroy()
        {
            // Kills the label's punch tween so it does not run on a destroyed transform.
            if (_phaseText != null)
            {
                _phaseText.transform.DOKill();
            }
            Dispose();
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
