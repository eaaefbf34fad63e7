using BeachChaos.Gameplay.Loot;
using UnityEngine;

namespace BeachChaos.Gameplay.Digging
{
    /// <summary>
    /// Tuning for the special beach zones: which items hide there and how often fresh spots appear.
    /// Positions are snapped onto the NavMesh by BeachZoneSpawnerService at spawn time.
    /// </summary>
    [CreateAssetMenu(fileName = "BeachZoneConfig", menuName = "BeachChaos/Beach/Zones")]
    public sealed class BeachZoneConfigSO : ScriptableObject
    {
        // World-space centres of the two zones.
        public Vector3 DunesCenter = new Vector3(25f, 5f, 39f);
        /// <summary>
        /// Both centres are world positions, so moving the scene geometry means editing these too.
        /// </summary>
        public Vector3 PierCenter = new Vector3(36f, 5f, 43f);

        // Items that may be buried in the dunes.
        public LootItemData[] DunesLoot;

        // Items that may be hidden on the pier.
        public LootItemData[] PierLoot;

        // Seconds between new uncommon spots, per zone.
        public float SpawnInterval = 11f;

        // Radius of the random area around a zone centre that spots may land in.
        public float SpawnRadius = 3f;

        // Maximum uncommon spots spawned per zone each day.
        public int SpawnsPerZonePerDay = 4;
    }
}
