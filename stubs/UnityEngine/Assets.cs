// Stand-in for Unity's art assets (UnityEngine): AudioClip, Sprite, Mesh, Material and Shader as
// named placeholders; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sound placeholder that lasts `length` seconds (1 s unless its json says otherwise).</summary>
    public class AudioClip : Object
    {
        [SerializeField]
        private float _length = 1f;

        public float length => _length;
    }

    /// <summary>An image placeholder.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A mesh placeholder.</summary>
    public class Mesh : Object
    {
    }

    /// <summary>A shader placeholder; property names map to stable ids.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                _ids[name] = id = _ids.Count + 1;
            }
            return id;
        }

        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>
    /// A material placeholder keeping its main colour and the float properties set on it; it has
    /// "_Color" and every property that was set.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        [SerializeField]
        private Color _color = Color.white;

        public Material(Shader shader)
        {
            name = shader?.name ?? string.Empty;
        }

        public Material(Material source)
        {
            _color = source._color;
            _floats = new Dictionary<int, float>(source._floats);
            name = source.name;
        }

        internal Material()
        {
        }

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public bool HasProperty(string name) => name == "_Color" || _floats.ContainsKey(Shader.PropertyToID(name));

        public void SetFloat(string name, float value) => _floats[Shader.PropertyToID(name)] = value;
    }
}
