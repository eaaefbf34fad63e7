/*
 * Signal categories a detectable object reports, from junk to high value.
 */
namespace BeachChaos.Gameplay.Detection
{
    public enum MetalSignalType
    {
        Junk,
        LowValue,
        HighValue
    }
}
