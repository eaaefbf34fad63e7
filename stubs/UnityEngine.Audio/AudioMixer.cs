// Stand-in for Unity's AudioMixer and AudioMixerGroup (UnityEngine.Audio): a mixer takes the
// exposed parameter values it is given; nothing is mixed.
namespace UnityEngine.Audio
{
    /// <summary>Takes exposed parameter values; every name counts as exposed.</summary>
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value) => true;
    }

    /// <summary>An output group of a mixer; only a reference target.</summary>
    public class AudioMixerGroup : Object
    {
    }
}
