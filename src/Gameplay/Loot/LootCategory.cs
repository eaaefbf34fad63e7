/*
 * Categories a loot item can belong to.
 */
namespace BeachChaos.Gameplay.Loot
{
    public enum LootCategory
    {
        Junk,
        Recyclable,
        Valuable,
        Hazard
    }
}
