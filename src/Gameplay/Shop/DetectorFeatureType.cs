/*
 * Detector features: a silent mode and a valuable filter.
 */
namespace BeachChaos.Gameplay.Shop
{
    public enum DetectorFeatureType
    {
        SilentMode,
        ValuableFilter
    }
}
