/*
 * The detector's two modes, silent and loud.
 */
namespace BeachChaos.Gameplay.Tools
{
    public enum DetectorMode
    {
        Silent,
        Loud
    }
}
