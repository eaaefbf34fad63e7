/*
 * The two phases DayNightController switches between and reports through CurrentPhase.
 */
namespace BeachChaos.Gameplay.DayNightCycle
{
    public enum DayPhase
    {
        Day,
        Night
    }
}
