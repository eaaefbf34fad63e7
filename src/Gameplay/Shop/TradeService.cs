/*
 * Turns inventory contents into coins. CalculateTotalValue only values the slots within current
 * capacity and changes nothing. SellAll empties the inventory and pays for everything it returned,
 * while SellSlot pays for and clears one slot. A payout is credited to the wallet and recorded
 * with the audit service only when positive, and either service may be absent.
 */
using System;
using System.Linq;
using UnityEngine;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Audit;

namespace BeachChaos.Gameplay.Shop
{
    public class TradeService : ITradeService
    {
        private readonly IWalletService _walletService;
        private readonly IBeachAuditService _auditService;

        public TradeService(IWalletService walletService, IBeachAuditService auditService)
        {
            _walletService = walletService;
            _auditService = auditService;
        }

        public int CalculateTotalValue(IInventoryService inventory)
        {
            if (inventory == null) return 0;

            // Slots beyond current capacity are skipped; with 12 slot objects and a capacity of 8,
            // only the first 8 count.
            int maxSlots = Math.Min(inventory.Slots.Count, inventory.MaxSlots.CurrentValue);
            int totalValue = 0;
            for (int i = 0; i < maxSlots; i++)
            {
                InventorySlot slot = inventory.Slots[i];
                if (!slot.IsEmpty && slot.Item.Value != null)
                {
                    // Price times count; three items at 15 each add 45.
                    totalValue += slot.Item.Value.SellPrice * slot.Count.Value;
                }
            }
            return totalValue;
        }

        public int SellAll(IInventoryService inventory)
        {
            if (inventory == null) return 0;

            var allItems = inventory.ClearAndGetAll();
            // Entries with no item add nothing to the total.
            int totalCoins = allItems.Sum(entry => entry.Item1 != null ? entry.Item1.SellPrice * entry.Item2 : 0);

            if (totalCoins > 0)
            {
                _walletService?.AddCoins(totalCoins);
                _auditService?.RegisterLootSold(totalCoins);
            }

            return totalCoins;
        }

        public bool SellSlot(IInventoryService inventory, int slotIndex)
        {
            if (inventory == null || slotIndex < 0 || slotIndex >= inventory.Slots.Count)
                return false;

            InventorySlot slot = inventory.Slots[slotIndex];
            if (slot.IsEmpty || slot.Item.Value == null)
                return false;

            int coins = slot.Item.Value.SellPrice * slot.Count.Value;
            // The slot is cleared even when its value is zero, and the call still returns true.
            slot.Clear();

            if (coins > 0)
            {
                _walletService?.AddCoins(coins);
                _auditService?.RegisterLootSold(coins);
            }

            return true;
        }
    }
}
