/*
 * One-time shop item that buys the player's beach amenities. It has a fixed price and description.
 * It counts as bought once the amenities level is above zero, and a purchase calls Upgrade on the
 * player's amenities.
 */
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using UnityEngine;

namespace BeachChaos.Gameplay.Shop
{
    [CreateAssetMenu(fileName = "ShopItem_BeachAmenities", menuName = "BeachChaos/Shop/Beach Amenities")]
    public sealed class BeachAmenityShopItemSO : ShopItemSO
    {
        [SerializeField]
        [TextArea(2, 4)]
        private string _description;

        [SerializeField]
        private int _price = 180;

        public override bool IsMaxLevel(IPlayerFacade player)
        {
            // The lifted int? comparison yields false when Amenities is null, so a player without
            // amenities is never reported as maxed.
            return player != null && player.Amenities?.Level.CurrentValue > 0;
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
            return !IsMaxLevel(player) ? "Купить" : "Куплено";
        }

        public override bool CanBuy(IPlayerFacade player, IWalletService wallet)
        {
            // Checks Amenities before the base wallet and max-level checks, so ApplyPurchase can
            // dereference it without a null check.
            return player?.Amenities != null && base.CanBuy(player, wallet);
        }

        protected override void ApplyPurchase(IPlayerFacade player)
        {
            player.Amenities.Upgrade();
        }
    }
}
