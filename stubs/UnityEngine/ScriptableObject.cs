// Stand-in for Unity's ScriptableObject (UnityEngine): data assets made by CreateInstance or Resources.Load.
using System;

namespace UnityEngine
{
    /// <summary>A data asset; it gets no lifecycle messages here.</summary>
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Serialization.Create(type);
    }
}
