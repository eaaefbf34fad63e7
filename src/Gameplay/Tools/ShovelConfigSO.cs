/*
 * Inspector-editable shovel tuning: fallback sounds for digs and probes that hit nothing, the dig
 * cooldown, the sphere-cast radius and movement multipliers.
 */
using BeachChaos.Services.Audio;
using UnityEngine;

namespace BeachChaos.Gameplay.Tools
{
    [CreateAssetMenu(fileName = "ShovelConfig", menuName = "BeachChaos/Tools/ShovelConfig")]
    public class ShovelConfigSO : ScriptableObject
    {
        [Header("Audio Fallbacks")]
        public SoundData DefaultDigSound;
        public SoundData DefaultProbeSound;
        [Header("Digging Settings")]
        public float DigCooldown = 0.6f;
        public float SphereCastRadius = 0.35f;

        [Header("Movement Penalty")]
        public float Tier1SpeedMultiplier = 0.88f;
        /// <summary>
        /// ShovelTool applies this at every tier above 1.
        /// </summary>
        public float Tier2SpeedMultiplier = 0.80f;
    }
}
