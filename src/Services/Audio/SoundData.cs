/*
 * Asset that describes one sound: a set of interchangeable clips, a base volume, a pitch range and
 * a mixer group. Each play picks a random clip and a random pitch.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace BeachChaos.Services.Audio
{
    [CreateAssetMenu(fileName = "SoundData_", menuName = "BeachChaos/Audio/SoundData")]
    public class SoundData : ScriptableObject
    {
        [SerializeField] private AudioClip[] _clips;
        
        [Range(0f, 1f)]
        [SerializeField] private float _volume = 1.0f;
        
        [SerializeField] private Vector2 _pitchRange = new Vector2(0.95f, 1.05f);
        
        [SerializeField] private AudioMixerGroup _outputGroup;

        public AudioClip[] Clips => _clips;
        public float Volume => _volume;
        public Vector2 PitchRange => _pitchRange;
        public AudioMixerGroup OutputGroup => _outputGroup;
        
        public AudioClip GetRandomClip()
        {
            // A null or empty clip list returns null, which each AudioService play method treats
            // as nothing to play.
            if (_clips == null || _clips.Length == 0) return null;
            // The integer overload excludes the upper bound, so the index stays within 0 to Length
            // - 1.
            int index = UnityEngine.Random.Range(0, _clips.Length);
            return _clips[index];
        }

        public float GetRandomPitch()
        {
            return UnityEngine.Random.Range(_pitchRange.x, _pitchRange.y);
        }
    }
}
