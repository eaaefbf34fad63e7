/*
 * Sells backpack capacity upgrades as an ordered list of tiers, each with a capacity, a price and
 * a description. The player's current maximum slot count decides which tier is next. That next
 * tier drives the price, the description, the button text and what a purchase applies. When no
 * tier has more capacity than the player already has, or there is no player or inventory, the item
 * counts as maxed out, costs 0 and shows the fixed maximum text.
 */
using System.Collections.Generic;
using BeachChaos.Gameplay.Player;
using UnityEngine;

namespace BeachChaos.Gameplay.Shop
{
    [System.Serializable]
    public class BackpackTierInfo
    {
        /// <summary>
        /// Target slot count that a purchase sets through UpgradeCapacity.
        /// </summary>
        public int Capacity;
        /// <summary>
        /// Coins charged to reach this tier.
        /// </summary>
        public int Price;
        [TextArea(2, 4)]
        public string Description;
    }

    [CreateAssetMenu(fileName = "ShopItem_Backpack", menuName = "BeachChaos/Shop/Backpack Item")]
    public class BackpackShopItemSO : ShopItemSO
    {
        [SerializeField]
        private List<BackpackTierInfo> _tiers = new();

        /// <summary>
        /// Returns the index of the tier to buy next, or _tiers.Count when nothing is left to buy.
        /// Example: capacities 10, 20, 30 with 20 current slots gives index 2; with 30 current
        /// slots it gives 3, which is Count.
        /// </summary>
        private int GetNextTierIndex(IPlayerFacade player)
        {
            // A missing player or inventory is reported as "maxed out", so the item cannot be
            // bought and shows price 0.
            if (player == null || player.Inventory == null) return _tiers.Count;

            int currentCapacity = player.Inventory.MaxSlots.CurrentValue;
            for (int i = 0; i < _tiers.Count; i++)
            {
                if (_tiers[i].Capacity > currentCapacity)
                    return i;
            }

            return _tiers.Count; // Максимум
        }

        public override bool IsMaxLevel(IPlayerFacade player)
        {
            return GetNextTierIndex(player) >= _tiers.Count;
        }

        public override int GetCurrentPrice(IPlayerFacade player)
        {
            int nextIdx = GetNextTierIndex(player);
            // Price 0 marks the maxed-out state; CanBuy has already refused it through IsMaxLevel.
            return nextIdx < _tiers.Count ? _tiers[nextIdx].Price : 0;
        }

        public override string GetDescription(IPlayerFacade player)
        {
            int nextIdx = GetNextTierIndex(player);
            return nextIdx < _tiers.Count ? _tiers[nextIdx].Description : "Вместимость рюкзака максимальна.";
        }

        public override string GetButtonText(IPlayerFacade player)
        {
            return !IsMaxLevel(player) ? "Улучшить" : "Максимум";
        }

        protected override void ApplyPurchase(IPlayerFacade player)
        {
            // Guards a direct call; TryBuy only reaches this after CanBuy and a successful wallet
            // spend.
            if (player == null || player.Inventory == null) return;

            int nextIdx = GetNextTierIndex(player);
            if (nextIdx < _tiers.Count)
            {
                // Passes the tier's absolute capacity, not an increment.
                player.Inventory.UpgradeCapacity(_tiers[nextIdx].Capacity);
            }
        }
    }
}
