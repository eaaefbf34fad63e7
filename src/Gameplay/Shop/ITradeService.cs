/*
 * Contract for valuing and selling an inventory's contents, either all at once or by slot index.
 */
using BeachChaos.Gameplay.Inventory;

namespace BeachChaos.Gameplay.Shop
{
    public interface ITradeService
    {
        int CalculateTotalValue(IInventoryService inventory);
        int SellAll(IInventoryService inventory);
        bool SellSlot(IInventoryService inventory, int slotIndex);
    }
}
