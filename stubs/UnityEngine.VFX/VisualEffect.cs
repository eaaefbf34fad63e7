// Stand-in for Unity's VisualEffect and VisualEffectAsset (UnityEngine.VFX): exposed properties
// are kept by id; nothing is simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    /// <summary>A VFX graph asset; only a reference target.</summary>
    public class VisualEffectAsset : Object
    {
    }

    /// <summary>
    /// Keeps the values set on it. With an asset assigned every property counts as exposed;
    /// without one, none does.
    /// </summary>
    public sealed class VisualEffect : Behaviour
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        [field: SerializeField]
        public VisualEffectAsset visualEffectAsset { get; set; }

        public bool HasFloat(int nameID) => visualEffectAsset != null;

        public bool HasVector3(int nameID) => visualEffectAsset != null;

        public bool HasVector4(int nameID) => visualEffectAsset != null;

        public void SetFloat(int nameID, float f) => _values[nameID] = f;

        public void SetVector3(int nameID, Vector3 v) => _values[nameID] = v;

        public void SetVector4(int nameID, Vector4 v) => _values[nameID] = v;

        public float GetFloat(int nameID) => _values.TryGetValue(nameID, out object v) ? (float)v : 0f;
    }
}
