/*
 * The tools a player can hold: hands, detector and shovel.
 */
namespace BeachChaos.Gameplay.Tools
{
    public enum ToolType
    {
        Hands,
        MetalDetector,
        Shovel
    }
}
