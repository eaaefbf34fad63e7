using UnityEngine;

namespace BeachChaos.Gameplay.Loot
{
    /// <summary>
    /// ScriptableObject для конфигурации спавнера и пула предметов.
    /// Источник: Prefab_Catalog §13.2.
    /// </summary>
    [CreateAssetMenu(fileName = "LootSpawnerConfig", menuName = "BeachChaos/Loot/SpawnerConfig")]
    public class LootSpawnerConfigSO : ScriptableObject
    {
        public LootItemView LootItemPrefab = null!;
        /// <summary>
        /// Items created ahead of time when the pool is built; the service uses 15 without a
        /// config.
        /// </summary>
        public int PrewarmCount = 15;
    }
}
