/*
 * Animation poses a visitor can play during an action.
 */
namespace BeachChaos.Gameplay.Visitors
{
    public enum VisitorActionAnim
    {
        Idle,
        Laying,
        Sitting,
        Sad,
        Dancing,
        DwarfIdle
    }
}
