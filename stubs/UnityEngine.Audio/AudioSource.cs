// Stand-in for Unity's AudioSource and AudioRolloffMode (UnityEngine): nothing is heard; a played
// clip counts as playing for clip.length / |pitch| seconds of scaled game time unless it loops.
using System;

namespace UnityEngine
{
    /// <summary>How a 3D sound fades with distance; kept only.</summary>
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
    }

    /// <summary>
    /// Plays clips silently. isPlaying is worked out from the time Play was called, so the host can
    /// list playing clips with Object.FindObjectsByType&lt;AudioSource&gt; and isPlaying/clip.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        [field: SerializeField]
        public AudioClip clip { get; set; }

        [field: SerializeField]
        public float volume { get; set; } = 1f;

        [field: SerializeField]
        public float pitch { get; set; } = 1f;

        [field: SerializeField]
        public bool loop { get; set; }

        [field: SerializeField]
        public bool playOnAwake { get; set; } = true;

        [field: SerializeField]
        public float spatialBlend { get; set; }

        [field: SerializeField]
        public AudioRolloffMode rolloffMode { get; set; }

        [field: SerializeField]
        public float minDistance { get; set; } = 1f;

        [field: SerializeField]
        public float maxDistance { get; set; } = 500f;

        [field: SerializeField]
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>A small tolerance keeps float sums of frame times from adding a frame.</summary>
        public bool isPlaying => _playing && clip != null
            && (loop || Time.time - _startTime + 1e-3f < clip.length / Math.Abs(pitch));

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop() => _playing = false;

        internal override void OnEngineEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        internal override void OnEngineDisable() => Stop();
    }
}
