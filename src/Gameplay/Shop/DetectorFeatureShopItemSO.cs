/*
 * Shop item that unlocks one feature of the metal detector, either silent mode or the
 * valuable-only filter, chosen by _feature. Every feature value other than SilentMode is treated
 * as the filter. Buying requires the detector tool to be unlocked first. The item reports itself
 * as bought by reading the unlock flag on the player's MetalDetectorTool.
 */
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;
using UnityEngine;

namespace BeachChaos.Gameplay.Shop
{
    [CreateAssetMenu(fileName = "ShopItem_DetectorFeature", menuName = "BeachChaos/Shop/Detector Feature")]
    public class DetectorFeatureShopItemSO : ShopItemSO
    {
        [SerializeField]
        private DetectorFeatureType _feature;

        [SerializeField]
        private int _price;

        [SerializeField]
        [TextArea(2, 4)]
        private string _description;

        public override bool IsMaxLevel(IPlayerFacade player)
        {
            var tool = player?.Tools?.GetTool(ToolType.MetalDetector) as MetalDetectorTool;
            // With no detector available the feature cannot count as owned, so the button can
            // still show the detector requirement.
            if (tool == null) return false;

            if (_feature == DetectorFeatureType.SilentMode)
                return tool.SilentModeUnlocked;
            
            return tool.ValuableFilterUnlocked;
        }

        public override int GetCurrentPrice(IPlayerFacade player)
        {
            return _price;
        }

        public override string GetDescription(IPlayerFacade player)
        {
            return _description;
        }

        public override string GetButtonText(IPlayerFacade player)
        {
            // The "bought" state is checked before the detector requirement, so an owned feature
            // always shows as bought.
            if (IsMaxLevel(player)) return "Куплено";
            if (player?.Tools?.IsToolUnlocked(ToolType.MetalDetector) != true) return "Нужен детектор";
            return "Купить";
        }

        public override bool CanBuy(IPlayerFacade player, IWalletService wallet)
        {
            // Refuses the purchase before any coins are checked when the detector is not unlocked.
            if (player?.Tools?.IsToolUnlocked(ToolType.MetalDetector) != true) return false;
            return base.CanBuy(player, wallet);
        }

        protected override void ApplyPurchase(IPlayerFacade player)
        {
            // Relies on TryBuy having run CanBuy, which required the detector to be unlocked.
            var tool = player.Tools.GetTool(ToolType.MetalDetector) as MetalDetectorTool;
            if (_feature == DetectorFeatureType.SilentMode)
                tool.UnlockSilentMode();
            else
                tool.UnlockValuableFilter();
        }
    }
}
