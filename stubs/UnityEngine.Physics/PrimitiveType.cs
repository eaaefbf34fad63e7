// Stand-in for Unity's GameObject.CreatePrimitive and PrimitiveType (UnityEngine): a named object
// with a MeshFilter (placeholder mesh), a MeshRenderer and the matching collider.
namespace UnityEngine
{
    /// <summary>Unity's built-in primitive shapes.</summary>
    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad,
    }

    /// <summary>Adds CreatePrimitive to the core GameObject.</summary>
    public partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere)
            {
                go.AddComponent<SphereCollider>();
            }
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder)
            {
                go.AddComponent<CapsuleCollider>();
            }
            else
            {
                go.AddComponent<BoxCollider>();
            }
            return go;
        }
    }
}
