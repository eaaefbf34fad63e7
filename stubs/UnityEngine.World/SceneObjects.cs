// Stand-in for Unity's Light, Camera and Terrain (UnityEngine): kept values and the static
// lookups Camera.main and Terrain.activeTerrain; nothing is lit or drawn.
using System.Linq;

namespace UnityEngine
{
    /// <summary>A light; colour and intensity are kept, its direction is its transform's.</summary>
    public sealed class Light : Behaviour
    {
        [field: SerializeField]
        public Color color { get; set; } = Color.white;

        [field: SerializeField]
        public float intensity { get; set; } = 1f;
    }

    /// <summary>A camera; main is the first enabled camera tagged MainCamera.</summary>
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return Engine.AllComponents<Camera>(false).FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }
    }

    /// <summary>A flat terrain: heights are 0 relative to its transform.</summary>
    public sealed class Terrain : Behaviour
    {
        public static Terrain activeTerrain => Engine.AllComponents<Terrain>(false).FirstOrDefault(t => t.isActiveAndEnabled);

        public float SampleHeight(Vector3 worldPosition) => 0f;
    }
}
