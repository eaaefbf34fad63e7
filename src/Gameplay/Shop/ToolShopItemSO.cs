/*
 * Shop entry that sells a tool and then its upgrades, with one price and description per tier.
 * Each query derives the index of the next tier to buy from the player's tool state: 0 while the
 * tool is locked, otherwise the tool's current tier. Once that index reaches the tier count the
 * item is at max level, priced 0 and labelled maximum. Buying a locked tool unlocks and selects
 * it; buying it again upgrades it.
 */
using System.Collections.Generic;
using UnityEngine;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;

namespace BeachChaos.Gameplay.Shop
{
    [CreateAssetMenu(fileName = "ShopItem_Tool_", menuName = "BeachChaos/Shop/Tool Item")]
    public class ToolShopItemSO : ShopItemSO
    {
        [SerializeField]
        private ToolType _toolType;

        [SerializeField]
        private List<ToolTierInfo> _tiers = new List<ToolTierInfo>();

        public ToolType ToolType => _toolType;

        /// <summary>
        /// Tiers count from 1 but are stored from index 0, so a tool at tier N next buys entry N.
        /// With three tiers, a tool at tier 2 buys tiers[2], and a tool at tier 3 is at max.
        /// </summary>
        private int GetNextTierIndex(IPlayerFacade player)
        {
            if (player == null || player.Tools == null)
                return 0;

            if (!player.Tools.IsToolUnlocked(_toolType))
                return 0; // Next tier to buy is Tier 1 (index 0)

            var tool = player.Tools.GetTool(_toolType);
            if (tool == null)
                return 1;

            return tool.CurrentTier;
        }

        public override bool IsMaxLevel(IPlayerFacade player)
        {
            int nextTierIndex = GetNextTierIndex(player);
            return nextTierIndex >= _tiers.Count;
        }

        public override int GetCurrentPrice(IPlayerFacade player)
        {
            int nextTierIndex = GetNextTierIndex(player);
            if (nextTierIndex >= _tiers.Count)
                return 0;

            return _tiers[nextTierIndex].Price;
        }

        public override string GetDescription(IPlayerFacade player)
        {
            int nextTierIndex = GetNextTierIndex(player);
            if (nextTierIndex >= _tiers.Count)
                return _tiers.Count > 0 ? _tiers[^1].Description + "\n(Максимальный уровень)" : "Максимум";

            return _tiers[nextTierIndex].Description;
        }

        public override string GetButtonText(IPlayerFacade player)
        {
            if (IsMaxLevel(player))
                return "Максимум";

            if (!player.Tools.IsToolUnlocked(_toolType))
                return "Купить";

            return "Улучшить";
        }

        protected override void ApplyPurchase(IPlayerFacade player)
        {
            if (player == null || player.Tools == null)
                return;

            if (!player.Tools.IsToolUnlocked(_toolType))
            {
                // Unlocking buys the first tier, so no upgrade happens on this purchase.
                player.Tools.UnlockTool(_toolType);
                player.Tools.SelectTool(_toolType);
                return;
            }

            var tool = player.Tools.GetTool(_toolType);
            tool?.Upgrade();
        }
    }
}
