/*
 * Designer asset holding the cycle timing plus the day and night endpoints that DayNightController
 * blends between for sun rotation, colour, intensity, ambient light and fog.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.DayNightCycle
{
    [CreateAssetMenu(fileName = "DayNightConfig", menuName = "BeachChaos/DayNight/Config")]
    public class DayNightConfig : ScriptableObject
    {
        [Header("Timing")]
        [Tooltip("Day duration in seconds")]
        public float DayDuration = 60f;
        
        [Tooltip("Transition duration between phases")]
        public float TransitionDuration = 3f;

        [Header("Sun Settings (Directional Light)")]
        [Tooltip("Sun angle during day (Y rotation)")]
        public float DaySunAngleY = 50f;
        
        [Tooltip("Sun angle during night (Y rotation)")]
        public float NightSunAngleY = -30f;
        
        [Tooltip("Sun X rotation (constant)")]
        public float SunAngleX = 50f;

        [Header("Day Lighting")]
        public Color DaySunColor = new Color(1f, 0.96f, 0.84f);
        public float DaySunIntensity = 1.2f;
        public Color DayAmbientColor = new Color(0.5f, 0.6f, 0.7f);
        public float DayAmbientIntensity = 0.8f;
        public Color DayFogColor = new Color(0.7f, 0.8f, 0.9f);

        [Header("Night Lighting")]
        public Color NightSunColor = new Color(0.3f, 0.4f, 0.6f);
        public float NightSunIntensity = 0.3f;
        public Color NightAmbientColor = new Color(0.1f, 0.15f, 0.25f);
        public float NightAmbientIntensity = 0.3f;
        public Color NightFogColor = new Color(0.1f, 0.15f, 0.25f);
    }
}
