/*
 * Displays one shop item card and handles buying it. Bind stores the item, player, wallet and
 * callback, rewires the button, and calls Refresh. Refresh fills the texts from the item asset's
 * per-player methods and enables the button through CanBuy. A click calls TryBuy, and on success
 * the card punches and the callback runs. OnBuyClicked does not call Refresh itself.
 */
using System;
using BeachChaos.Gameplay.Shop;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Inventory;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class ShopItemCardWidget : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private TextMeshProUGUI _priceText;
        [SerializeField] private Button _buyButton;
        [SerializeField] private TextMeshProUGUI _buttonText;

        private ShopItemSO _itemData;
        private IPlayerFacade _player;
        private IWalletService _wallet;
        private Action _onPurchased;

        public void Bind(ShopItemSO itemData, IPlayerFacade player, IWalletService wallet, Action onPurchased)
        {
            _itemData = itemData;
            _player = player;
            _wallet = wallet;
            _onPurchased = onPurchased;

            if (_buyButton != null)
            {
                // Removing old listeners first keeps a rebound card from collecting a second
                // OnBuyClicked handler and buying twice per click.
                _buyButton.onClick.RemoveAllListeners();
                _buyButton.onClick.AddListener(OnBuyClicked);
            }

            Refresh();
        }

        public void Refresh()
        {
            // Before Bind, or with any dependency missing, Refresh leaves the card untouched.
            if (_itemData == null || _player == null || _wallet == null) return;

            if (_iconImage != null) _iconImage.sprite = _itemData.Icon;
            if (_titleText != null) _titleText.text = _itemData.Title;
            if (_descriptionText != null) _descriptionText.text = _itemData.GetDescription(_player);

            bool isMax = _itemData.IsMaxLevel(_player);
            int price = _itemData.GetCurrentPrice(_player);

            if (_priceText != null)
            {
                // At max level a fixed purchased label replaces the price.
                _priceText.text = isMax ? "Куплено" : $"{price} монет";
            }

            if (_buttonText != null)
            {
                _buttonText.text = _itemData.GetButtonText(_player);
            }

            if (_buyButton != null)
            {
                // Interactability reflects CanBuy only as of the last Refresh call.
                _buyButton.interactable = _itemData.CanBuy(_player, _wallet);
            }
        }

        private void OnBuyClicked()
        {
            // Ignores clicks on a card that has not been bound.
            if (_itemData == null || _player == null || _wallet == null) return;

            if (_itemData.TryBuy(_player, _wallet))
            {
                // Kills any running punch so repeated purchases don't stack scale offsets.
                transform.DOKill();
                transform.DOPunchScale(Vector3.one * 0.08f, 0.2f, 10, 1f);
                _onPurchased?.Invoke();
            }
        }
    }
}
