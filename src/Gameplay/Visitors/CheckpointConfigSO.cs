using UnityEngine;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// What the gate brings in: the visitor prefab, the archetypes to pick from and how often a
    /// new visitor arrives.
    /// </summary>
    [CreateAssetMenu(fileName = "CheckpointConfig", menuName = "BeachChaos/Visitors/Checkpoint Config")]
    public class CheckpointConfigSO : ScriptableObject
    {
        public VisitorBrain VisitorPrefab;
        public VisitorConfigSO[] Archetypes;
        public float SpawnInterval = 8f;
    }
}
