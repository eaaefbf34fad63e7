// Stand-in for Unity's Animator (UnityEngine): parameters are taken by hash; no animation runs.
namespace UnityEngine
{
    /// <summary>Takes the parameter values set on it, keyed by StringToHash ids.</summary>
    public sealed class Animator : Behaviour
    {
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

        public void SetBool(int id, bool value)
        {
        }

        public void SetInteger(int id, int value)
        {
        }
    }
}
