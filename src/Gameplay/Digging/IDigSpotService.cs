/*
 * Contract for spawning mound and hidden dig spots with loot, tier and signal, and for returning
 * one or all of them.
 */
using UnityEngine;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Digging
{
    public interface IDigSpotService
    {
        DigSpot SpawnMound(Vector3 position, LootItemData loot, int requiredTier = 1, MetalSignalType signal = MetalSignalType.LowValue);
        DigSpot SpawnHidden(Vector3 position, LootItemData loot, int requiredTier = 1, MetalSignalType signal = MetalSignalType.LowValue, int depthTier = 1);
        void Despawn(DigSpot spot);
        void DespawnAll();
    }
}
