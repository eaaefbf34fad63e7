/*
 * Owns all game audio on a persistent GameObject: one looping source for music, one for ambience
 * and a pool of sources for one-shot effects. Three reactive volume properties are loaded from and
 * saved to PlayerPrefs. They drive the mixer's exposed parameters once SetMixer supplies a mixer,
 * and they also set the volume of the music and ambience sources directly. Music and ambience
 * change tracks with DOTween fades. Each effect takes a source from the pool and returns it after
 * its clip length, adjusted for pitch.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.Audio;
using BeachChaos.Core.Pooling;

namespace BeachChaos.Services.Audio
{
    public class AudioService : IAudioService, IDisposable
    {
        public ReactiveProperty<float> MasterVolume { get; }
        public ReactiveProperty<float> MusicVolume { get; }
        public ReactiveProperty<float> SfxVolume { get; }

        private readonly GameObject _rootObject;
        private readonly AudioSource _musicSource;
        private readonly AudioSource _ambienceSource;
        private readonly SimplePool<AudioSource> _sfxPool;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Cancels the pool returns still waiting from PlaySfx and PlaySfxAtPosition when the
        /// service is disposed.
        /// </summary>
        private readonly CancellationTokenSource _destroyCts = new CancellationTokenSource();

        /// <summary>
        /// Stays null until SetMixer is called. Until then mixer writes are skipped and only the
        /// direct source volumes follow the properties.
        /// </summary>
        private AudioMixer _audioMixer;
        private SoundData _currentMusicData;
        private SoundData _currentAmbienceData;

        private const string PrefMasterVolume = "Settings_MasterVolume";
        private const string PrefMusicVolume = "Settings_MusicVolume";
        private const string PrefSfxVolume = "Settings_SfxVolume";

        /// <summary>
        /// Stored values win over the defaults of 1, 0.8 and 1. Subscribing to an R3 reactive
        /// property pushes its current value at once, so each handler below runs once here and
        /// writes the stored value back to PlayerPrefs before any mixer exists.
        /// </summary>
        public AudioService()
        {
            // 1. Initialize Reactive Volume Params with Persistence support
            MasterVolume = new ReactiveProperty<float>(PlayerPrefs.GetFloat(PrefMasterVolume, 1.0f));
            MusicVolume = new ReactiveProperty<float>(PlayerPrefs.GetFloat(PrefMusicVolume, 0.8f));
            SfxVolume = new ReactiveProperty<float>(PlayerPrefs.GetFloat(PrefSfxVolume, 1.0f));

            // 2. Create root object under DontDestroyOnLoad
            _rootObject = new GameObject("[AudioService]");
            UnityEngine.Object.DontDestroyOnLoad(_rootObject);

            // 3. Create unified sources for Music and Ambience
            _musicSource = _rootObject.AddComponent<AudioSource>();
            _musicSource.loop = true;
            _musicSource.playOnAwake = false;

            _ambienceSource = _rootObject.AddComponent<AudioSource>();
            _ambienceSource.loop = true;
            _ambienceSource.playOnAwake = false;

            // 4. Create SFX pool
            _sfxPool = new SimplePool<AudioSource>(
                () =>
                {
                    // Each pooled source gets its own GameObject so it can be placed for 3D
                    // playback.
                    var sourceObj = new GameObject("Pooled_AudioSource");
                    var source = sourceObj.AddComponent<AudioSource>();
                    source.playOnAwake = false;
                    return source;
                },
                _rootObject.transform,
                initialCapacity: 8
            );

            // 5. Apply volumes to audio mixer when reactive properties change and save to PlayerPrefs
            MasterVolume.Subscribe(v => 
            { 
                SetMixerVolume("MasterVolume", v); 
                PlayerPrefs.SetFloat(PrefMasterVolume, v);
                // Rescales the music and ambience already playing; effects already playing keep
                // the volume they started with.
                UpdateActiveVolumes(); 
            }).AddTo(_disposables);
            
            MusicVolume.Subscribe(v => 
            { 
                SetMixerVolume("MusicVolume", v); 
                PlayerPrefs.SetFloat(PrefMusicVolume, v);
                UpdateActiveVolumes(); 
            }).AddTo(_disposables);
            
            SfxVolume.Subscribe(v => 
            { 
                SetMixerVolume("SfxVolume", v); 
                PlayerPrefs.SetFloat(PrefSfxVolume, v);
                UpdateActiveVolumes(); 
            }).AddTo(_disposables);
        }

        /// <summary>
        /// Pushes the three current volumes to the new mixer, because the values set before it
        /// arrived were skipped.
        /// </summary>
        public void SetMixer(AudioMixer mixer)
        {
            _audioMixer = mixer;
            
            // Re-apply volumes gracefully immediately
            SetMixerVolume("MasterVolume", MasterVolume.Value);
            SetMixerVolume("MusicVolume", MusicVolume.Value);
            SetMixerVolume("SfxVolume", SfxVolume.Value);
        }

        private void SetMixerVolume(string parameterName, float linearVolume)
        {
            if (_audioMixer == null) return;
            // Map linear [0, 1] to logarithmic decibel level [-80, 0] dB
            float db = Mathf.Log10(Mathf.Clamp(linearVolume, 0.0001f, 1f)) * 20f;
            // Example: 1 maps to 0 dB and 0.5 to about -6 dB. Values of 0 or less clamp to 0.0001,
            // which gives -80 dB, and values above 1 clamp to 1.
            _audioMixer.SetFloat(parameterName, db);
        }

        /// <summary>
        /// Only sources that are playing and have current data are changed, so a track fading out
        /// after StopMusic, whose data is cleared, is left to its fade.
        /// </summary>
        private void UpdateActiveVolumes()
        {
            if (_currentMusicData != null && _musicSource != null && _musicSource.isPlaying)
            {
                _musicSource.volume = _currentMusicData.Volume * MusicVolume.Value * MasterVolume.Value;
            }

            if (_currentAmbienceData != null && _ambienceSource != null && _ambienceSource.isPlaying)
            {
                _ambienceSource.volume = _currentAmbienceData.Volume * SfxVolume.Value * MasterVolume.Value;
            }
        }

        public void PlayMusic(SoundData musicData, float fadeDuration = 0.5f, bool loop = true)
        {
            // A null asset, or one with no clips, returns before any state changes and leaves the
            // current track playing.
            if (musicData == null) return;

            AudioClip clip = musicData.GetRandomClip();
            if (clip == null) return;

            _currentMusicData = musicData;
            _musicSource.loop = loop;
            _musicSource.outputAudioMixerGroup = musicData.OutputGroup;

            // The fade-in heads for the volume captured now and ends at the volumes in force
            // when it finishes, so a slider change during a crossfade is kept.
            float targetVolume = musicData.Volume * MusicVolume.Value * MasterVolume.Value;
            // With asset volume 0.5, music volume 0.8 and master 1, the fade heads for 0.4. If the
            // music slider moves to 0.5 during the fade, applyVolume sets 0.25 when it ends.
            TweenCallback applyVolume = () => _musicSource.volume = musicData.Volume * MusicVolume.Value * MasterVolume.Value;

            // A running fade is stopped first. A track that is already playing fades to silence
            // before the clip is swapped, so the full change takes twice fadeDuration.
            _musicSource.DOKill();
            // After StopMusic the source keeps playing until its fade-out ends. A PlayMusic call
            // during that fade therefore takes this branch and fades out from the current level
            // before switching tracks.
            if (_musicSource.isPlaying)
            {
                _musicSource.DOFade(0f, fadeDuration).OnComplete(() =>
                {
                    _musicSource.clip = clip;
                    _musicSource.Play();
                    _musicSource.DOFade(targetVolume, fadeDuration).OnComplete(applyVolume);
                });
            }
            else
            {
                _musicSource.clip = clip;
                _musicSource.volume = 0f;
                _musicSource.Play();
                _musicSource.DOFade(targetVolume, fadeDuration).OnComplete(applyVolume);
            }
        }

        public void StopMusic(float fadeDuration = 0.5f)
        {
            // Clearing the data first stops UpdateActiveVolumes from raising the volume during the
            // fade-out.
            _currentMusicData = null;
            // Killing the running tweens also drops a clip swap still pending from PlayMusic, so
            // no new track can start after this fade-out.
            _musicSource.DOKill();
            _musicSource.DOFade(0f, fadeDuration).OnComplete(() =>
            {
                _musicSource.Stop();
            });
        }

        /// <summary>
        /// Works like PlayMusic for the ambience source, but always loops and defaults to a
        /// one-second fade.
        /// </summary>
        public void PlayAmbience(SoundData ambienceData, float fadeDuration = 1.0f)
        {
            if (ambienceData == null) return;

            AudioClip clip = ambienceData.GetRandomClip();
            if (clip == null) return;

            _currentAmbienceData = ambienceData;
            _ambienceSource.loop = true;
            _ambienceSource.outputAudioMixerGroup = ambienceData.OutputGroup;

            // Ambience is scaled by the effects volume, the same as UpdateActiveVolumes uses.
            // The fade-in ends at the volumes in force when it finishes, as for music.
            float targetVolume = ambienceData.Volume * SfxVolume.Value * MasterVolume.Value;
            TweenCallback applyVolume = () => _ambienceSource.volume = ambienceData.Volume * SfxVolume.Value * MasterVolume.Value;

            _ambienceSource.DOKill();
            if (_ambienceSource.isPlaying)
            {
                _ambienceSource.DOFade(0f, fadeDuration).OnComplete(() =>
                {
                    _ambienceSource.clip = clip;
                    _ambienceSource.Play();
                    _ambienceSource.DOFade(targetVolume, fadeDuration).OnComplete(applyVolume);
                });
            }
            else
            {
                _ambienceSource.clip = clip;
                _ambienceSource.volume = 0f;
                _ambienceSource.Play();
                _ambienceSource.DOFade(targetVolume, fadeDuration).OnComplete(applyVolume);
            }
        }

        public void StopAmbience(float fadeDuration = 1.0f)
        {
            _currentAmbienceData = null;
            _ambienceSource.DOKill();
            _ambienceSource.DOFade(0f, fadeDuration).OnComplete(() =>
            {
                _ambienceSource.Stop();
            });
        }

        /// <summary>
        /// Plays a flat 2D one-shot at a random pitch from the asset. Its volume is asset volume ×
        /// multiplier × effects volume × master volume, for example 1 × 0.85 × 1 × 0.5 = 0.425.
        /// </summary>
        public void PlaySfx(SoundData soundData, float volumeMultiplier = 1f)
        {
            if (soundData == null) return;
            AudioClip clip = soundData.GetRandomClip();
            if (clip == null) return;

            var source = _sfxPool.Get();
            // Pooled sources may have played 3D sounds before, so position and blend are reset
            // each time.
            source.transform.position = Vector3.zero;
            source.spatialBlend = 0f; // 2D Sound
            source.outputAudioMixerGroup = soundData.OutputGroup;
            source.pitch = soundData.GetRandomPitch();
            source.volume = soundData.Volume * volumeMultiplier * SfxVolume.Value * MasterVolume.Value;
            source.clip = clip;
            source.Play();

            // Play time grows as pitch drops: a 2 s clip at pitch 0.5 plays for 4 s. Pitch is
            // floored at 0.01 before dividing, so a zero pitch cannot cause a division by zero.
            float duration = clip.length / Mathf.Max(0.01f, source.pitch);
            ReleaseAfterPlayAsync(source, duration, _destroyCts.Token).Forget();
        }

        /// <summary>
        /// Works like PlaySfx but plays in 3D at the given position, with linear falloff from full
        /// volume at 1 unit to silence at 25 units.
        /// </summary>
        public void PlaySfxAtPosition(SoundData soundData, Vector3 position, float volumeMultiplier = 1f)
        {
            if (soundData == null) return;
            AudioClip clip = soundData.GetRandomClip();
            if (clip == null) return;

            var source = _sfxPool.Get();
            source.transform.position = position;
            source.spatialBlend = 1f; // 3D Spatial Sound
            source.rolloffMode = AudioRolloffMode.Linear;
            source.minDistance = 1.0f;
            source.maxDistance = 25.0f;
            source.outputAudioMixerGroup = soundData.OutputGroup;
            source.pitch = soundData.GetRandomPitch();
            source.volume = soundData.Volume * volumeMultiplier * SfxVolume.Value * MasterVolume.Value;
            source.clip = clip;
            source.Play();

            float duration = clip.length / Mathf.Max(0.01f, source.pitch);
            ReleaseAfterPlayAsync(source, duration, _destroyCts.Token).Forget();
        }

        /// <summary>
        /// The delay uses the service token, so disposing the service ends every wait; the
        /// cancellation is caught and the source is not returned. The null check covers a source
        /// whose GameObject was destroyed during the wait.
        /// </summary>
        private async UniTaskVoid ReleaseAfterPlayAsync(AudioSource source, float duration, CancellationToken ct)
        {
            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(duration), cancellationToken: ct);
                if (source != null)
                {
                    source.Stop();
                    _sfxPool.Release(source);
                }
            }
            catch (OperationCanceledException) { }
        }

        public void Dispose()
        {
            _destroyCts.Cancel();
            _destroyCts.Dispose();
            _disposables.Dispose();
            if (_rootObject != null)
            {
                // Destroying the root removes the music and ambience sources, which are components
                // on it.
                UnityEngine.Object.Destroy(_rootObject);
            }
        }
    }
}
