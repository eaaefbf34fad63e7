/*
 * Asset holding the two DigSpot prefabs, a visible sand mound and a hidden cache without a mesh,
 * plus how many instances to prewarm in the pool.
 */
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Loot;
using UnityEngine;

namespace BeachChaos.Gameplay.Digging
{
    [CreateAssetMenu(fileName = "DigSpotSpawnerConfig", menuName = "BeachChaos/Digging/SpawnerConfig")]
    public class DigSpotSpawnerConfigSO : ScriptableObject
    {
        [Header("Prefabs")]
        [Tooltip("Префаб с видимой насыпью песка")]
        public DigSpot MoundPrefab;

        [Tooltip("Префаб скрытого тайника под землей (без меша)")]
        public DigSpot HiddenPrefab;

        [Header("Pool Settings")]
        public int PrewarmCount = 5;
    }
}
