/*
 * Turns a relaxing visitor into a source of beach litter. Each PerformRelaxingSpawn call rolls one
 * random number and uses the visitor's archetype to pick one of three outcomes: a thrown surface
 * item, a visible sand mound or a hidden buried spot. All three take their item from the config's
 * PotentialTrash through GetRandomTrashItem. The mound and buried paths place the item on ground
 * found by GetGroundPosition and hand it to the dig-spot service, while the surface path spawns a
 * physical item through the loot service and throws it. A successful spawn can show a matching
 * speech line in the visitor's bubble, and a missing service or missing trash data makes a call
 * log a warning or return without spawning.
 */
using System;
using UnityEngine;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Visitors.UI;

namespace BeachChaos.Gameplay.Visitors
{
    public class VisitorLitterSpawner
    {
        /// <summary>
        /// Used only by the surface-trash path; the mound and buried paths go through
        /// _digSpotService instead.
        /// </summary>
        private readonly ILootSpawnerService _lootSpawnerService;
        private readonly IDigSpotService _digSpotService;
        private readonly IVisitorRegistry _visitorRegistry;
        private readonly Player.IPlayerRegistry _playerRegistry;

        public VisitorLitterSpawner(
            ILootSpawnerService lootSpawnerService,
            IDigSpotService digSpotService,
            IVisitorRegistry visitorRegistry,
            Player.IPlayerRegistry playerRegistry)
        {
            _lootSpawnerService = lootSpawnerService;
            _digSpotService = digSpotService;
            _visitorRegistry = visitorRegistry;
            _playerRegistry = playerRegistry;
        }

        public void PerformRelaxingSpawn(
            VisitorArchetype archetype,
            Transform visitorTransform,
            Collider visitorCollider,
            VisitorConfigSO config,
            VisitorDialoguesSO dialogues,
            VisitorBubbleWidget bubble)
        {
            // This one roll in [0,1] drives the whole choice. Each archetype compares it with two
            // cumulative cut points, so the first bound is the surface-trash share and the gap
            // between the two bounds is the mound share.
            float roll = UnityEngine.Random.value;

            switch (archetype)
            {
                // Slob: 65% surface trash, 25% mound (rolls from 0.65 to 0.90) and 10% buried.
                case VisitorArchetype.Slob:
                    if (roll < 0.65f)
                    {
                        SpawnSurfaceTrash(visitorTransform, visitorCollider, config, dialogues, bubble);
                    }
                    else if (roll < 0.90f)
                    {
                        SpawnSandMound(visitorTransform, config, dialogues, bubble);
                    }
                    else
                    {
                        SpawnHiddenBuried(visitorTransform, config, archetype, dialogues, bubble);
                    }
                    break;

                // VIP mostly buries: 15% surface, 25% mound and 60% hidden buried.
                case VisitorArchetype.VIP:
                    if (roll < 0.15f)
                    {
                        SpawnSurfaceTrash(visitorTransform, visitorCollider, config, dialogues, bubble);
                    }
                    else if (roll < 0.40f)
                    {
                        SpawnSandMound(visitorTransform, config, dialogues, bubble);
                    }
                    else
                    {
                        SpawnHiddenBuried(visitorTransform, config, archetype, dialogues, bubble);
                    }
                    break;

                // PartyAnimal: 55% surface, 25% mound and 20% buried.
                case VisitorArchetype.PartyAnimal:
                    if (roll < 0.55f)
                    {
                        SpawnSurfaceTrash(visitorTransform, visitorCollider, config, dialogues, bubble);
                    }
                    else if (roll < 0.80f)
                    {
                        SpawnSandMound(visitorTransform, config, dialogues, bubble);
                    }
                    else
                    {
                        SpawnHiddenBuried(visitorTransform, config, archetype, dialogues, bubble);
                    }
                    break;

                default: // Standard
                    // Every archetype without its own case shares this split: 40% surface, 35%
                    // mound and 25% buried. For example, a roll of 0.8 passes 0.75 and buries an
                    // item.
                    if (roll < 0.40f)
                    {
                        SpawnSurfaceTrash(visitorTransform, visitorCollider, config, dialogues, bubble);
                    }
                    else if (roll < 0.75f)
                    {
                        SpawnSandMound(visitorTransform, config, dialogues, bubble);
                    }
                    else
                    {
                        SpawnHiddenBuried(visitorTransform, config, archetype, dialogues, bubble);
                    }
                    break;
            }
        }

        /// <summary>
        /// Spawns a physical loot item 0.4 units ahead of the visitor and 0.8 units up, then throws
        /// it forward with spin. The item ignores collisions with the thrower and with characters.
        /// A hazard pick is usually swapped for a non-hazard one.
        /// </summary>
        private void SpawnSurfaceTrash(Transform visitorTransform, Collider visitorCollider, VisitorConfigSO config, VisitorDialoguesSO dialogues, VisitorBubbleWidget bubble)
        {
            if (_lootSpawnerService == null)
            {
                Debug.LogWarning("[VisitorLitterSpawner] ILootSpawnerService is null — trash won't spawn. Check LevelInstaller bindings.");
                return;
            }

            LootItemData randomTrashData = GetRandomTrashItem(config);
            if (randomTrashData == null)
            {
                Debug.LogWarning("[VisitorLitterSpawner] No trash data available in VisitorConfigSO.PotentialTrash.");
                return;
            }

            // С вероятностью 88% заменяем опасный мусор другим вариантом
            if (randomTrashData.Category == LootCategory.Hazard && UnityEngine.Random.value > 0.12f)
            {
                // The replacement is drawn uniformly from the non-null, non-hazard entries of
                // PotentialTrash rather than re-rolled through GetRandomTrashItem.
                LootItemData[] nonHazardItems = System.Array.FindAll(config.PotentialTrash, item =>
                    item != null && item.Category != LootCategory.Hazard);
                
                // If every entry is a hazard or null, nothing is thrown at all; the hazard is not
                // kept.
                if (nonHazardItems.Length == 0) return;

                randomTrashData = nonHazardItems[UnityEngine.Random.Range(0, nonHazardItems.Length)];
            }

            Vector3 spawnPos = visitorTransform.position + visitorTransform.forward * 0.4f + Vector3.up * 0.8f;
            Quaternion randRot = UnityEngine.Random.rotation;

            LootItemView lootView = _lootSpawnerService.Spawn(randomTrashData, spawnPos, randRot);
            if (lootView == null) return;

            // Ignore collision with the visitor's own collider
            if (visitorCollider != null && lootView.Collider != null)
            {
                // This pair is excluded before Throw, so the first physics step already skips the
                // visitor's own collider.
                Physics.IgnoreCollision(visitorCollider, lootView.Collider, true);
            }

            // Ignore collisions with characters
            lootView.IgnoreCollisionsWithCharacters();

            // The direction is the facing plus up to 0.5 units of random jitter, flattened onto
            // the horizontal plane. If flattening leaves almost nothing (squared length 0.01 or
            // less), the plain facing is used.
            Vector3 throwDir = visitorTransform.forward + UnityEngine.Random.insideUnitSphere * 0.5f;
            throwDir.y = 0;
            throwDir = throwDir.sqrMagnitude > 0.01f ? throwDir.normalized : visitorTransform.forward;

            // The force is a horizontal push of 1.8 to 3.2 along the flattened direction plus 1.2
            // to 2.2 upward. For example, facing (0,0,1) with jitter (0.2,0.3,-0.1) flattens to
            // about (0.22,0,0.98); a 2.5 roll with 1.5 up gives roughly (0.54,1.5,2.44).
            Vector3 forceVector = throwDir * UnityEngine.Random.Range(1.8f, 3.2f) + Vector3.up * UnityEngine.Random.Range(1.2f, 2.2f);
            // The spin uses a random axis and strength: a point inside the unit sphere scaled by 8
            // to 20.
            Vector3 torqueVector = UnityEngine.Random.insideUnitSphere * UnityEngine.Random.Range(8f, 20f);

            lootView.Throw(forceVector, torqueVector);

            // Speech is optional; without dialogues or a bubble, the item is still thrown but no
            // line appears.
            if (dialogues != null)
            {
                bubble?.ShowReaction(null, dialogues.GetRandom(dialogues.TrashThrowLines), 2.2f);
            }
        }

        /// <summary>
        /// Places a visible dig mound in a ring 0.8 to 1.8 units around the visitor. The mound
        /// carries a random trash item whose metal signal depends on its sell price.
        /// </summary>
        private void SpawnSandMound(Transform visitorTransform, VisitorConfigSO config, VisitorDialoguesSO dialogues, VisitorBubbleWidget bubble)
        {
            if (_digSpotService == null)
            {
                Debug.LogWarning("[VisitorLitterSpawner] IDigSpotService is null — mounds won't spawn.");
                return;
            }

            LootItemData randomTrashData = GetRandomTrashItem(config);
            if (randomTrashData == null) return;

            // The normalized circle point gives a random horizontal direction, which is then
            // scaled to a distance between 0.8 and 1.8.
            Vector2 offset = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(0.8f, 1.8f);
            // Ground is probed at the offset XZ starting from the visitor's own height, so the
            // point keeps the visitor's y if neither the ray nor the terrain gives a height.
            Vector3 spawnPos = GetGroundPosition(visitorTransform.position + new Vector3(offset.x, 0f, offset.y), visitorTransform.position.y);
            
            // Only a price strictly above DigSpot.GoldThreshold reads as HighValue; a price equal
            // to the threshold is LowValue.
            MetalSignalType signalType = randomTrashData.SellPrice > DigSpot.GoldThreshold ? MetalSignalType.HighValue : MetalSignalType.LowValue;
            var mound = _digSpotService.SpawnMound(spawnPos, randomTrashData, signal: signalType);
            
            // A null mound from the service means nothing was placed, so no line is shown.
            if (mound != null && dialogues != null)
            {
                bubble?.ShowReaction(null, dialogues.GetRandom(dialogues.SandMoundLines), 2.5f);
            }
        }

        /// <summary>
        /// Works like SpawnSandMound, but the spot is hidden, sits 0.15 units below the found
        /// ground point and is created with depth tier 1.
        /// </summary>
        private void SpawnHiddenBuried(Transform visitorTransform, VisitorConfigSO config, VisitorArchetype archetype, VisitorDialoguesSO dialogues, VisitorBubbleWidget bubble)
        {
            if (_digSpotService == null)
            {
                Debug.LogWarning("[VisitorLitterSpawner] IDigSpotService is null — buried items won't spawn.");
                return;
            }

            LootItemData randomTrashData = GetRandomTrashItem(config);
            if (randomTrashData == null) return;

            Vector2 offset = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(0.8f, 1.8f);
            Vector3 spawnPos = GetGroundPosition(visitorTransform.position + new Vector3(offset.x, 0f, offset.y), visitorTransform.position.y) + Vector3.down * 0.15f;
            
            MetalSignalType signalType = randomTrashData.SellPrice > DigSpot.GoldThreshold ? MetalSignalType.HighValue : MetalSignalType.LowValue;
            
            var spot = _digSpotService.SpawnHidden(spawnPos, randomTrashData, signal: signalType, depthTier: 1);
            
            if (spot != null && dialogues != null)
            {
                bubble?.ShowReaction(null, dialogues.GetRandom(dialogues.HiddenBuriedLines), 2.5f);
            }
        }

        /// <summary>
        /// Makes a uniform pick among the non-null PotentialTrash entries. Returns null when the
        /// config or the array is missing or empty, or when the array holds only nulls. The int
        /// overload of Random.Range excludes its upper bound, so with 4 valid items the index is 0
        /// to 3.
        /// </summary>
        private LootItemData GetRandomTrashItem(VisitorConfigSO config)
        {
            if (config != null && config.PotentialTrash != null && config.PotentialTrash.Length > 0)
            {
                var validItems = System.Array.FindAll(config.PotentialTrash, t => t != null);
                if (validItems.Length > 0)
                {
                    return validItems[UnityEngine.Random.Range(0, validItems.Length)];
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the ground under targetXZ with a 10-unit downward ray that starts 3 units above
        /// originY, covering heights from originY+3 down to originY-7. The ray hits only the Ground
        /// and Default layers and ignores triggers.
        /// </summary>
        private static Vector3 GetGroundPosition(Vector3 targetXZ, float originY)
        {
            Vector3 rayOrigin = new Vector3(targetXZ.x, originY + 3.0f, targetXZ.z);
            int layerMask = LayerMask.GetMask("Ground", "Default");
            if (Physics.Raycast(rayOrigin, Vector3.down, out RaycastHit hit, 10.0f, layerMask, QueryTriggerInteraction.Ignore))
            {
                return hit.point;
            }
            
            // This is the fallback when the ray misses. SampleHeight is relative to the terrain,
            // so the terrain's world y is added to get a world height.
            if (Terrain.activeTerrain != null)
            {
                float height = Terrain.activeTerrain.SampleHeight(targetXZ) + Terrain.activeTerrain.transform.position.y;
                return new Vector3(targetXZ.x, height, targetXZ.z);
            }
            
            // The last resort returns the input unchanged; both callers pass the visitor's own y,
            // so the spot sits level with the visitor's pivot.
            return targetXZ;
        }
    }
}
