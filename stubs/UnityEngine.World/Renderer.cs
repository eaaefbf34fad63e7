// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter and MaterialPropertyBlock (UnityEngine):
// materials, meshes and property values are kept; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Per-renderer shader property overrides, kept by property id.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public void SetFloat(int nameID, float value) => _values[nameID] = value;

        public void SetColor(int nameID, Color value) => _values[nameID] = value;

        public float GetFloat(int nameID) => _values.TryGetValue(nameID, out object v) ? (float)v : 0f;

        public Color GetColor(int nameID) => _values.TryGetValue(nameID, out object v) ? (Color)v : default;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _values.Clear();
            if (other != null)
            {
                foreach (KeyValuePair<int, object> pair in other._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }
    }

    /// <summary>
    /// Base renderer. Reading material gives this renderer its own copy of the shared material once,
    /// as Unity does.
    /// </summary>
    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();
        private bool _ownsMaterial;

        [field: SerializeField]
        public bool enabled { get; set; } = true;

        [field: SerializeField]
        public Material sharedMaterial { get; set; }

        [field: SerializeField]
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        [field: SerializeField]
        public bool receiveShadows { get; set; } = true;

        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    _ownsMaterial = true;
                }
                return sharedMaterial;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyFrom(properties);

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(_block);
    }

    /// <summary>Renders the mesh of the MeshFilter beside it.</summary>
    public sealed class MeshRenderer : Renderer
    {
    }

    /// <summary>Holds the mesh a MeshRenderer shows.</summary>
    public sealed class MeshFilter : Component
    {
        [field: SerializeField]
        public Mesh sharedMesh { get; set; }
    }
}
