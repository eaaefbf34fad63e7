/*
 * Contracts for the slot inventory, with reactive capacity and fill state, add checks, capacity
 * upgrades and clear-and-return-all, and for the coin wallet.
 */
using System.Collections.Generic;
using R3;
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Inventory
{
    public interface IInventoryService
    {
        ReadOnlyReactiveProperty<int> MaxSlots { get; }
        ReadOnlyReactiveProperty<int> OccupiedSlotsCount { get; }
        ReadOnlyReactiveProperty<bool> IsFull { get; }
        IReadOnlyList<InventorySlot> Slots { get; }

        bool CanAddItem(LootItemData item, int amount = 1);
        bool TryAddItem(LootItemData item, int amount = 1);
        void UpgradeCapacity(int newMaxSlots);
        List<(LootItemData, int)> ClearAndGetAll();
    }

    /// <summary>
    /// BeachAuditService credits this wallet through AddCoins and settles day penalties through
    /// DeductCoins.
    /// </summary>
    public interface IWalletService
    {
        ReadOnlyReactiveProperty<int> Coins { get; }
        void AddCoins(int amount);
        bool TrySpend(int amount);
        void DeductCoins(int amount);
    }
}
