// Stand-in for Unity's GameObject.CreatePrimitive and PrimitiveType (UnityEngine): a named object
// with a MeshFilter (placeholder mesh), a MeshRenderer and a BoxCollider.
namespace UnityEngine
{
    /// <summary>Unity's built-in primitive shapes; the game makes only cubes.</summary>
    public enum PrimitiveType
    {
        Cube = 3,
    }

    /// <summary>Adds CreatePrimitive to the core GameObject.</summary>
    public partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
