// Stand-in for Unity's Volume and ShadowCastingMode (UnityEngine.Rendering): values are kept,
// nothing is rendered.
namespace UnityEngine.Rendering
{
    /// <summary>Whether a renderer casts shadows; kept only.</summary>
    public enum ShadowCastingMode
    {
        Off,
        On,
    }

    /// <summary>A post-processing volume; only its blend weight is kept.</summary>
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
    }
}
