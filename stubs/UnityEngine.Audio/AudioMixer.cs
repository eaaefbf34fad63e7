// Stand-in for Unity's AudioMixer and AudioMixerGroup (UnityEngine.Audio): a mixer keeps the
// exposed parameter values it is given; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>Keeps exposed parameter values by name.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }

    /// <summary>An output group of a mixer; only a reference target.</summary>
    public class AudioMixerGroup : Object
    {
    }
}
