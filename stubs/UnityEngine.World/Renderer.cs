// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter and MaterialPropertyBlock (UnityEngine):
// materials and meshes are kept; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Per-renderer shader property overrides; taken, not kept, since nothing is drawn.</summary>
    public sealed class MaterialPropertyBlock
    {
        public void SetFloat(int nameID, float value)
        {
        }

        public void SetColor(int nameID, Color value)
        {
        }
    }

    /// <summary>
    /// Base renderer. Reading material gives this renderer its own copy of the shared material once,
    /// as Unity does.
    /// </summary>
    public class Renderer : Component
    {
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

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
        }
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
