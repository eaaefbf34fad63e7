/*
 * Per-archetype visitor settings asset: pose, colour, speed, patience, litter pool, fine amount
 * and drowning chance read by the visitor brain.
 */
using UnityEngine;
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Visitors
{
    [CreateAssetMenu(fileName = "VisitorConfig_", menuName = "BeachChaos/Visitors/VisitorConfig")]
    public class VisitorConfigSO : ScriptableObject
    {
        [Header("General")]
        public VisitorArchetype Archetype;
        public LootItemData[] PotentialTrash;
        public int TicketPriceBonus;

        [Header("Behavior Tendencies")]
        public bool ViolatesMusic;
        public bool ViolatesAlcohol;
        public string ArchetypeName = "Отдыхающий";
        public Color CapsuleColor = new Color(0.2f, 0.6f, 0.9f, 1f);

        [Header("Movement")]
        public float MoveSpeed = 3.0f;
        public float StoppingDistance = 0.5f;

        [Header("Patience & Mood")]
        public float MaxPatience = 100f;
        public float BasePatienceLossPerSec = 0.5f;
        public float TrashNearbyPatienceLossMultiplier = 2.5f;
        public float MetalDetectorNearbyLossMultiplier = 4.0f;

        [Header("Loot & Litter")]
        public float TrashSpawnInterval = 20f;

        [Header("Economy")]
        public int FineAmount = 25;    // Fine in dollars for a violation

        public bool CanGoSwimming = true;
        [Range(0f, 1f)]
        public float DrowningRisk = 0.15f; // Chance to drown after a swim
    }
}
