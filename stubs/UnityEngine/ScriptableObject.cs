// Stand-in for Unity's ScriptableObject (UnityEngine): data assets made by Resources.Load.
namespace UnityEngine
{
    /// <summary>A data asset; it gets no lifecycle messages here.</summary>
    public partial class ScriptableObject : Object
    {
    }
}
