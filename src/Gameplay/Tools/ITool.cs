/*
 * Contract for a held tool: type, tier, movement speed factor, primary and secondary press and
 * release, equip, unequip and upgrade.
 */
namespace BeachChaos.Gameplay.Tools
{
    public interface ITool
    {
        ToolType Type { get; }
        int CurrentTier { get; }
        float MoveSpeedMultiplier { get; }
        
        void PrimaryDown();
        void PrimaryUp();
        void SecondaryDown();
        void SecondaryUp();
        
        void Equip();
        void Unequip();
        
        void Upgrade();
    }
}
