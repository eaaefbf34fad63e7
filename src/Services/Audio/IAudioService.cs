/*
 * Contract for audio: writable reactive master, music and SFX volumes, a mixer setter, music and
 * ambience that fade over a given duration, and effects played flat or at a world position with a
 * volume multiplier.
 */
using UnityEngine;
using UnityEngine.Audio;
using R3;

namespace BeachChaos.Services.Audio
{
    public interface IAudioService
    {
        ReactiveProperty<float> MasterVolume { get; }
        ReactiveProperty<float> MusicVolume { get; }
        ReactiveProperty<float> SfxVolume { get; }

        void SetMixer(AudioMixer mixer);

        // Музыка
        void PlayMusic(SoundData musicData, float fadeDuration = 0.5f, bool loop = true);
        void StopMusic(float fadeDuration = 0.5f);

        // Эмбиент
        void PlayAmbience(SoundData ambienceData, float fadeDuration = 1.0f);
        void StopAmbience(float fadeDuration = 1.0f);

        // Звуковые эффекты (SFX)
        void PlaySfx(SoundData soundData, float volumeMultiplier = 1.0f);
        void PlaySfxAtPosition(SoundData soundData, Vector3 position, float volumeMultiplier = 1.0f);
    }
}
