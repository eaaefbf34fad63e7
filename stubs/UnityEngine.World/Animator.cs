// Stand-in for Unity's Animator (UnityEngine): parameters are kept by hash; no animation runs.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameter values set on it, keyed by StringToHash ids.</summary>
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        /// <summary>Deterministic FNV-1a hash of the name.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }

        public void SetBool(int id, bool value) => _parameters[id] = value;

        public void SetInteger(int id, int value) => _parameters[id] = value;

        public bool GetBool(int id) => _parameters.TryGetValue(id, out object v) && (bool)v;

        public int GetInteger(int id) => _parameters.TryGetValue(id, out object v) ? (int)v : 0;
    }
}
