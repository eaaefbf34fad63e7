using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using UnityEngine;

namespace BeachChaos.Gameplay.Shop
{
    /// <summary>
    /// Абстрактный класс для всех товаров в магазине на пляже.
    /// </summary>
    public abstract class ShopItemSO : ScriptableObject
    {
        [SerializeField]
        private string _title;

        [SerializeField]
        private Sprite _icon;

        public string Title => _title;
        public Sprite Icon => _icon;

        /// <summary>
        /// Проверка доступности покупки.
        /// </summary>
        public virtual bool CanBuy(IPlayerFacade player, IWalletService wallet)
        {
            // Maxed items are refused before the price check, because subclasses return 0 at max.
            if (IsMaxLevel(player)) return false;
            int price = GetCurrentPrice(player);
            return wallet.Coins.CurrentValue >= price;
        }

        /// <summary>
        /// Попытка совершить покупку. Списывает монеты и применяет улучшение.
        /// </summary>
        public virtual bool TryBuy(IPlayerFacade player, IWalletService wallet)
        {
            if (!CanBuy(player, wallet)) return false;

            int price = GetCurrentPrice(player);
            // Coins are spent before the upgrade is applied; if spending fails, nothing is
            // applied.
            if (!wallet.TrySpend(price)) return false;

            ApplyPurchase(player);
            return true;
        }

        /// <summary>
        /// Достижение максимального уровня (нет смысла покупать снова).
        /// </summary>
        public abstract bool IsMaxLevel(IPlayerFacade player);

        /// <summary>
        /// Текущая цена улучшения в зависимости от состояния игрока.
        /// </summary>
        public abstract int GetCurrentPrice(IPlayerFacade player);

        /// <summary>
        /// Описание товара для UI.
        /// </summary>
        public abstract string GetDescription(IPlayerFacade player);

        /// <summary>
        /// Текст на кнопке покупки.
        /// </summary>
        public abstract string GetButtonText(IPlayerFacade player);

        /// <summary>
        /// Called only after coins are spent, so overrides should not check affordability again.
        /// </summary>
        protected abstract void ApplyPurchase(IPlayerFacade player);
    }
}
