using UnityEngine;
using BeachChaos.Services.Audio;

namespace BeachChaos.Gameplay.Tools
{
    /// <summary>
    /// Конфигурация металлоискателя.
    /// Содержит звуки, параметры радиуса зрения (конуса), скорости и частоты писков.
    /// </summary>
    [CreateAssetMenu(fileName = "MetalDetectorConfig", menuName = "BeachChaos/Tools/MetalDetectorConfig")]
    public class MetalDetectorConfigSO : ScriptableObject
    {
        [Header("Audio")]
        public SoundData DefaultBeepSound;
        public SoundData HighValueBeepSound;
        public SoundData JunkBeepSound;

        [Header("Movement Penalty")]
        public float SpeedMultiplier = 0.75f; // При использовании инструмента скорость снижается на 25%

        [Header("Silent Mode (Тихий)")]
        public float SilentRadius = 3f;       // м
        public float SilentAngle = 50f;       // Узкий перед собой

        [Header("Loud Mode (Громкий)")]
        public float LoudRadius = 5.5f;       // м
        public float LoudAngle = 120f;        // Широкое покрытие

        [Header("Detector Tiers")]
        public float[] TierRadii = { 2f, 3f, 4.5f, 6f };

        [Header("Ping Frequency (Интервалы в секундах)")]
        [Tooltip("Частота писка в упор к цели")]
        public float MinBeepInterval = 0.08f;
        [Tooltip("Частота писка на краю радиуса")]
        public float MaxBeepInterval = 0.8f;
    }
}
