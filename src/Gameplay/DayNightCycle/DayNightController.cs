/*
 * Drives a day/night loop from Zenject's per-frame Tick. During Day it counts TimeRemaining down
 * and, at zero, starts a blended transition to Night; Night has no timer and lasts until StartDay
 * or ForceEndPhase is called. A transition advances a 0–1 progress over TransitionDuration and
 * interpolates sun, ambient, fog and skybox settings between the night and day values. When it
 * completes, it sets CurrentPhase and fires OnDayStarted or OnNightStarted. A request for the
 * phase already current or already targeted is ignored, and a request against a running transition
 * reverses it.
 */
using System;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.DayNightCycle
{
    public class DayNightController : IDayNightCycle, ITickable, IDisposable
    {
        private readonly DayNightConfig _config;
        private readonly Light _sunLight;

        private readonly ReactiveProperty<DayPhase> _currentPhase = new(DayPhase.Day);
        private readonly ReactiveProperty<float> _timeRemaining;
        private readonly Subject<Unit> _onDayStarted = new();
        private readonly Subject<Unit> _onNightStarted = new();
        private readonly CompositeDisposable _disposables = new();

        private float _currentTime;
        private float _transitionProgress;
        private bool _isTransitioning;
        private DayPhase _targetPhase;

        public ReadOnlyReactiveProperty<DayPhase> CurrentPhase => _currentPhase;
        public ReadOnlyReactiveProperty<float> TimeRemaining => _timeRemaining;
        public Observable<Unit> OnDayStarted => _onDayStarted;
        public Observable<Unit> OnNightStarted => _onNightStarted;

        public DayNightController(DayNightConfig config, Light sunLight)
        {
            _config = config;
            _sunLight = sunLight;
            _timeRemaining = new ReactiveProperty<float>(DayDuration);
            
            // Start with day
            _targetPhase = DayPhase.Day;
            _currentTime = DayDuration;
            // Construction starts mid-transition toward Day with progress 0. The first Ticks
            // therefore blend from night lighting up to day, and OnDayStarted fires when that
            // finishes.
            _isTransitioning = true;
            
            ApplyLighting(1f); // Apply instantly
        }

        /// <summary>
        /// A zero-length day ends on the first Tick after it begins; the 0.01-second floor on
        /// TransitionDuration keeps the division in UpdateTransition away from zero.
        /// </summary>
        private float DayDuration => _config != null ? Mathf.Max(0, _config.DayDuration) : 60f;
        private float TransitionDuration => _config != null ? Mathf.Max(0.01f, _config.TransitionDuration) : 3f;

        public void StartDay()
        {
            if (!_isTransitioning && _currentPhase.Value == DayPhase.Day) return;
            if (_isTransitioning && _targetPhase == DayPhase.Day) return;

            _targetPhase = DayPhase.Day;
            _currentTime = DayDuration;
            _timeRemaining.Value = _currentTime;
            // A reversed transition goes on from its current blend instead of starting over.
            _transitionProgress = _isTransitioning ? 1f - _transitionProgress : 0f;
            _isTransitioning = true;
        }

        public void StartNight()
        {
            if (!_isTransitioning && _currentPhase.Value == DayPhase.Night) return;
            if (_isTransitioning && _targetPhase == DayPhase.Night) return;

            _targetPhase = DayPhase.Night;
            _timeRemaining.Value = 0f;
            // Example: a Day transition at progress 0.3 (day factor 0.3) that is reversed toward
            // Night resumes at 0.7, whose Night day factor is also 0.3, so the lighting does not
            // jump.
            _transitionProgress = _isTransitioning ? 1f - _transitionProgress : 0f;
            _isTransitioning = true;
        }

        public void ForceEndPhase()
        {
            // While a transition runs, the phase being headed for decides the direction, so ending
            // the phase during a fade to Night turns it back toward Day.
            var effectivePhase = _isTransitioning ? _targetPhase : _currentPhase.Value;
            if (effectivePhase == DayPhase.Day)
            {
                StartNight();
            }
            else
            {
                // API: Advance to night early or to day if sleeping
                StartDay();
            }
        }

        public void Tick()
        {
            if (_isTransitioning)
            {
                UpdateTransition();
            }
            else if (_currentPhase.Value == DayPhase.Day)
            {
                UpdateDayTimer();
            }
        }

        private void UpdateTransition()
        {
            _transitionProgress += Time.deltaTime / TransitionDuration;

            if (_transitionProgress >= 1f)
            {
                _transitionProgress = 1f;
                _isTransitioning = false;
                // CurrentPhase changes only when the blend completes, so during a transition it
                // still reports the previous phase.
                _currentPhase.Value = _targetPhase;

                if (_targetPhase == DayPhase.Day)
                {
                    _onDayStarted.OnNext(Unit.Default);
                    // The timer is reset again on arrival, so the full day length counts from the
                    // end of the fade.
                    _currentTime = DayDuration;
                    _timeRemaining.Value = _currentTime;
                }
                else
                {
                    _onNightStarted.OnNext(Unit.Default);
                }
            }

            ApplyLighting(_transitionProgress);
        }

        private void UpdateDayTimer()
        {
            _currentTime -= Time.deltaTime;
            // The exposed value is clamped at 0, while the internal time may dip below zero by one
            // frame's delta before StartNight runs.
            _timeRemaining.Value = Mathf.Max(0f, _currentTime);

            if (_currentTime <= 0f)
            {
                StartNight();
            }
        }

        private void ApplyLighting(float t)
        {
            // dayFactor is 1 at full day and 0 at full night whichever way the transition runs.
            float dayFactor = _targetPhase == DayPhase.Day ? t : (1f - t);

            // Without a config or a light, nothing visual changes, but the timing and events still
            // run.
            if (_config == null || _sunLight == null) return;

            float angleY = Mathf.Lerp(_config.NightSunAngleY, _config.DaySunAngleY, dayFactor);
            _sunLight.transform.rotation = Quaternion.Euler(_config.SunAngleX, angleY, 0);

            _sunLight.color = Color.Lerp(_config.NightSunColor, _config.DaySunColor, dayFactor);
            _sunLight.intensity = Mathf.Lerp(_config.NightSunIntensity, _config.DaySunIntensity, dayFactor);
            RenderSettings.ambientLight = Color.Lerp(_config.NightAmbientColor, _config.DayAmbientColor, dayFactor);
            RenderSettings.ambientIntensity = Mathf.Lerp(_config.NightAmbientIntensity, _config.DayAmbientIntensity, dayFactor);
            RenderSettings.fogColor = Color.Lerp(_config.NightFogColor, _config.DayFogColor, dayFactor);

            if (RenderSettings.skybox != null && RenderSettings.skybox.HasProperty("_CubemapTransition"))
            {
                // A skybox exposing _CubemapTransition gets 0 at full day and 1 at full night;
                // other skyboxes are left alone.
                RenderSettings.skybox.SetFloat("_CubemapTransition", 1f - dayFactor);
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
            _currentPhase.Dispose();
            _timeRemaining.Dispose();
            _onDayStarted.Dispose();
            _onNightStarted.Dispose();
        }
    }
}
