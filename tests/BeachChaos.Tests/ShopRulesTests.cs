/*
 * Checks the shop stand, the rules stand and the amenity card by driving the level with text
 * commands and reading back the wallet, backpack, tools, audit report and scene. Each test turns
 * the player toward a stand, opens it with E and clicks numbered cards or options. OpenShop is the
 * shared start for the buying tests: it tops up the wallet before the shop opens, so the card
 * prices can be paid. Every test ends by requiring an empty error log.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Rules;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Visitors;
using UnityEngine;
using Xunit;

namespace BeachChaos.Tests
{
    /// <summary>
    /// Selling and buying at the shop stand, the rules stand and the beach amenities (issue 8).
    /// </summary>
    public class ShopRulesTests : GameTest
    {
        /// <summary>
        /// Starts the level, closes the how-to-play popup and opens the shop stand on the left.
        /// </summary>
        private IPlayerFacade OpenShop(int extraCoins)
        {
            EnterLevel();
            // The coins are added on top of the starting balance, so callers pass only what their
            // purchases need beyond it.
            Resolve<IWalletService>().AddCoins(extraCoins);
            Run("look -60 0", "wait 0.2", "press e", "wait 0.5");
            // The screen dump lists open popups; without this check, a missed turn would let the
            // later clicks hit nothing and fail far from the cause.
            Assert.Contains("popups: ShopPopup", Game.Screen());
            return Resolve<IPlayerRegistry>().CurrentPlayer.CurrentValue;
        }

        private int Coins => Resolve<IWalletService>().Coins.CurrentValue;

        [Fact]
        public void SellAll_PaysTheBackpackAtSellPrices_AndAnEmptyBackpackPaysNothing()
        {
            EnterLevel();
            var inventory = Resolve<IPlayerRegistry>().CurrentPlayer.CurrentValue.Inventory;
            var ring = Resources.Load<LootItemData>("Loot/Loot_Ring");
            var bottle = Resources.Load<LootItemData>("Loot/Loot_Bottle");
            inventory.TryAddItem(ring);
            inventory.TryAddItem(ring);
            // Two rings added one at a time and three bottles in one stacked add, so the payout is
            // 2 × ring price + 3 × bottle price.
            inventory.TryAddItem(bottle, 3);
            int start = Coins;

            Run("look -60 0", "wait 0.2", "press e", "wait 0.5", "click SellAllButton", "wait 0.3");

            int earned = 2 * ring.SellPrice + 3 * bottle.SellPrice;
            Assert.Equal(start + earned, Coins);
            // The HUD coin label must show the same total as the wallet service.
            Assert.Equal((start + earned).ToString(), Text("CoinsText"));
            Assert.Equal(earned, Resolve<IBeachAuditService>().GenerateReport().LootSoldRevenue);
            Assert.Equal(0, inventory.OccupiedSlotsCount.CurrentValue);

            // A second Sell All on the now empty backpack must leave both the wallet and the
            // audited revenue unchanged.
            Run("click SellAllButton", "wait 0.3");

            Assert.Equal(start + earned, Coins);
            Assert.Equal(earned, Resolve<IBeachAuditService>().GenerateReport().LootSoldRevenue);
            Assert.Empty(Errors);
        }

        [Fact]
        public void BuyCards_UnlockEquipAndUpgradeTools_GrowTheBackpack_UnlockDetectorFeatures_OnlyWhenPaid()
        {
            // 10 to start + 455; shovel 25 + 60, detector 50 + 100, backpack 40, silent 60, filter 80
            // = 415; 50 stay.
            var player = OpenShop(455);
            var tools = player.Tools;

            // Cards 1 to 5 are shovel, detector, backpack, silent mode and filter; the first click
            // on a tool card unlocks and equips the tool, and the next click upgrades it to tier
            // 2.
            Run("click BuyButton 1");
            Assert.Equal(ToolType.Shovel, tools.ActiveTool.CurrentValue.Type);
            Run("click BuyButton 1");
            Assert.Equal(2, tools.GetTool(ToolType.Shovel).CurrentTier);

            Run("click BuyButton 2");
            Assert.Equal(ToolType.MetalDetector, tools.ActiveTool.CurrentValue.Type);
            Run("click BuyButton 2");
            var detector = (MetalDetectorTool)tools.GetTool(ToolType.MetalDetector);
            Assert.Equal(2, detector.CurrentTier);

            Run("click BuyButton 3", "click BuyButton 4", "click BuyButton 5");
            // The backpack card raises the slot count to 12, while silent mode and the valuable
            // filter are flags on the detector tool itself.
            Assert.Equal(12, player.Inventory.MaxSlots.CurrentValue);
            Assert.True(detector.SilentModeUnlocked);
            Assert.True(detector.ValuableFilterUnlocked);
            Assert.Equal(50, Coins);

            // Shovel III costs 120: the card can't be bought and the coins stay.
            Run("click BuyButton 1", "wait 0.3");
            Assert.Equal(2, tools.GetTool(ToolType.Shovel).CurrentTier);
            Assert.Equal(50, Coins);
            Assert.Contains("button BuyButton 1 (disabled)", Game.Screen());
            Assert.Empty(Errors);
        }

        [Fact]
        public void RulesPopup_SetsTicketPriceTheGateAsks_AndForbiddenSwimmingCanBeFined()
        {
            EnterLevel();
            var regulation = Resolve<IBeachRegulationService>();
            // Reads the ticket price from the gate prompt: the regex takes the digits between "+"
            // and "$", so "(+15$)" gives 15; with no such prompt the group is empty and int.Parse
            // throws.
            Func<int> asked = () => int.Parse(Regex.Match(Text("PromptText") ?? string.Empty, @"\+(\d+)\$").Groups[1].Value);
            // Polls for up to 30 seconds of game time until a visitor waits at the gate, so before
            // holds the price under the default ticket option.
            for (int i = 0; i < 30 && !(Text("PromptText") ?? string.Empty).Contains("Впустить"); i++)
                Run("wait 1");
            int before = asked();

            // Turning the other way by the same amount faces the rules stand, and PageFlip in the
            // screen dump shows it opened.
            Run("look 60 0", "wait 0.2", "press e");
            Assert.Contains("PageFlip", Game.Screen());
            Run("wait 0.5", "click TicketPriceOption1Button", "click SwimmingOption1Button",
                "click CloseButton", "wait 0.5", "look -60 0", "wait 0.2");

            Assert.Equal(1, regulation.GetActiveOptionIndex(BeachRuleCategory.TicketPrice));
            Assert.False(regulation.IsSwimmingAllowed());
            // Option 1 of the ticket category must add exactly 5 to the price the gate asks.
            Assert.Equal(before + 5, asked());
            int coins = Coins;
            // Admitting pays the newly asked price, not the one read before the change.
            Run("press e", "wait 0.2");
            Assert.Equal(coins + before + 5, Coins);

            // Visitors keep coming; admit them until one goes swimming and can be fined for it.
            var visitors = Resolve<IVisitorRegistry>();
            bool fineable = false;
            // Up to 120 seconds; each pass admits a waiting visitor, then looks for a beach prompt
            // that names the swimming rule.
            for (int i = 0; i < 120 && !fineable; i++)
            {
                if ((Text("PromptText") ?? string.Empty).Contains("Впустить"))
                    Run("press e");
                Run("wait 1");
                fineable = visitors.ActiveVisitors.Any(v => v.IsPromptAvailable && v.PromptText.Contains("Купание"));
            }
            Assert.True(fineable);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AmenityCard_RaisesTheLevel_AndShowsItsObjectsOnTheBeach()
        {
            // FindObjectsByType skips inactive objects by default, so this lists only renderers
            // that are shown and hidden amenity objects are missing.
            Func<string[]> shown = () => UnityEngine.Object.FindObjectsByType<MeshRenderer>(FindObjectsSortMode.None).Select(r => r.name).ToArray();
            var player = OpenShop(180);
            Assert.DoesNotContain("Umbrellas", shown());

            Run("click BuyButton 6", "wait 0.3");

            // One purchase sets the amenity level to 1, which brings the umbrellas and sun
            // loungers into the scene.
            Assert.Equal(1, player.Amenities.Level.CurrentValue);
            Assert.Contains("Umbrellas", shown());
            Assert.Contains("SunLoungers", shown());
            Assert.Empty(Errors);
        }
    }
}
