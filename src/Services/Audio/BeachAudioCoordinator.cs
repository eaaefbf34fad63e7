/*
 * Runs the beach soundscape. It loads four sound assets from Resources, starts looping sea
 * ambience, plays day or night music to match the cycle's current phase and crossfades on each
 * phase event. During the day, Tick plays a seagull call from a random point in the sky every 14
 * to 28 seconds. Dispose ends the phase subscriptions and fades music and ambience out over one
 * second.
 */
using System;
using UnityEngine;
using R3;
using Zenject;
using BeachChaos.Gameplay.DayNightCycle;

namespace BeachChaos.Services.Audio
{
    public class BeachAudioCoordinator : IInitializable, ITickable, IDisposable
    {
        private readonly IDayNightCycle _dayNightCycle;
        private readonly IAudioService _audioService;

        private SoundData _musicDay;
        private SoundData _musicNight;
        private SoundData _ambienceSea;
        private SoundData _ambienceSeagulls;

        private float _nextSeagullTime;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public BeachAudioCoordinator(
            IDayNightCycle dayNightCycle,
            IAudioService audioService)
        {
            _dayNightCycle = dayNightCycle;
            _audioService = audioService;
            
            // Loading in the constructor makes the assets ready before Initialize. A missing asset
            // is logged, and each use of it is skipped.
            LoadAudioAssets();
        }

        private void LoadAudioAssets()
        {
            _musicDay = Resources.Load<SoundData>("Sound/SoundData_MusicDay");
            _musicNight = Resources.Load<SoundData>("Sound/SoundData_MusicNight");
            _ambienceSea = Resources.Load<SoundData>("Sound/SoundData_AmbienceSea");
            _ambienceSeagulls = Resources.Load<SoundData>("Sound/SoundData_AmbienceSeagulls");

            if (_musicDay == null || _musicNight == null || _ambienceSea == null || _ambienceSeagulls == null)
            {
                Debug.LogError("[BeachAudioCoordinator] Missing one or more Resources/Sound assets.");
            }
        }

        public void Initialize()
        {
            // Play constant waves
            if (_ambienceSea != null)
            {
                _audioService.PlayAmbience(_ambienceSea, 1.5f);
            }

            // Synchronize initial music state
            var currentPhase = _dayNightCycle.CurrentPhase.CurrentValue;
            // Plays music for the phase already in effect before subscribing to later phase
            // events.
            PlayPhaseMusic(currentPhase, 1.0f);

            // Reactive subscriptions to phase changes
            _dayNightCycle.OnDayStarted
                .Subscribe(_ => PlayPhaseMusic(DayPhase.Day, 2.5f))
                .AddTo(_disposables);

            _dayNightCycle.OnNightStarted
                .Subscribe(_ => PlayPhaseMusic(DayPhase.Night, 2.5f))
                .AddTo(_disposables);

            ScheduleNextSeagull();
        }

        private void PlayPhaseMusic(DayPhase phase, float fadeDuration)
        {
            // Any phase other than Day picks the night track.
            SoundData targetMusic = phase == DayPhase.Day ? _musicDay : _musicNight;
            if (targetMusic != null)
            {
                // PlayMusic fades out any track already playing first, so each phase event takes
                // twice the fade: 5 s for the 2.5 s events.
                _audioService.PlayMusic(targetMusic, fadeDuration, loop: true);
            }
        }

        public void Tick()
        {
            // Seagull bird calls scheduling (Day Phase Only)
            if (_dayNightCycle.CurrentPhase.CurrentValue != DayPhase.Day) return;

            // The schedule does not move forward at night. If the scheduled time passed during the
            // night, a call plays on the first day tick.
            if (Time.time >= _nextSeagullTime)
            {
                PlayRandomSeagull();
                ScheduleNextSeagull();
            }
        }

        private void PlayRandomSeagull()
        {
            if (_ambienceSeagulls == null) return;
            
            // Randomize spatial origin of the call
            Vector3 soundOrigin = new Vector3(
                UnityEngine.Random.Range(5f, 45f),
                UnityEngine.Random.Range(12f, 22f),
                UnityEngine.Random.Range(10f, 40f)
            );
            
            // The origin lies in a box from 5 to 45 on x, 12 to 22 on y and 10 to 40 on z, and the
            // call plays at 0.85 of the asset volume.
            _audioService.PlaySfxAtPosition(_ambienceSeagulls, soundOrigin, 0.85f);
        }

        private void ScheduleNextSeagull()
        {
            // Trigger bird calls every 14 to 28 seconds
            _nextSeagullTime = Time.time + UnityEngine.Random.Range(14f, 28f);
        }

        public void Dispose()
        {
            _disposables.Dispose();
            // Subscriptions end before the fades, so no phase event can restart the music after
            // the stop.
            _audioService.StopMusic(1.0f);
            _audioService.StopAmbience(1.0f);
        }
    }
}
