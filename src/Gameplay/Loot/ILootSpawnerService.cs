/*
 * Contract for spawning loot item views from data at a pose and despawning them.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Loot
{
    public interface ILootSpawnerService
    {
        LootItemView Spawn(LootItemData data, Vector3 position, Quaternion rotation);
        void Despawn(LootItemView item);
    }
}
