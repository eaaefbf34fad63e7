/*
 * Stages of a level, from preparation through open and closing to inspection.
 */
namespace BeachChaos.Services.LevelState
{
    public enum LevelPhase
    {
        Prep,
        BeachOpen,
        BeachClosing,
        Inspection
    }
}
