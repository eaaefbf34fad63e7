/*
 * Shop popup that shows, at the same time, a sell view of the current player's inventory and a buy
 * list of configured shop items. Construct registers with the UI service and subscribes to the
 * wallet's coins, so each coin change updates the header and reruns RefreshAll; ShowAsync also
 * refreshes before the base show. RefreshAll reads the current player and redraws both sections
 * from pooled widgets that only grow, and extra widgets are hidden rather than destroyed. Totals
 * and selling go to the trade service when present, otherwise to local fallbacks that multiply
 * sell price by stack count.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Shop;
using BeachChaos.Gameplay.UI.Widgets;
using BeachChaos.Services.Audio;
using BeachChaos.Services.Input;
using BeachChaos.Services.UI;
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Shop
{
    public class ShopPopupView : UIPopupView
    {
        [Header("Header")]
        [SerializeField] private TextMeshProUGUI _walletCoinsText;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _tabSellButton;
        [SerializeField] private Button _tabShopButton;

        [Header("Panels")]
        [SerializeField] private GameObject _sellPanel;
        [SerializeField] private GameObject _shopPanel;

        [Header("Sell Tab")]
        [SerializeField] private Transform _inventorySlotsContainer;
        [SerializeField] private InventorySlotWidget _slotPrefab;
        [SerializeField] private TextMeshProUGUI _totalEarnText;
        [SerializeField] private Button _sellAllButton;
        
        [Header("Shop Tab")]
        [SerializeField] private Transform _shopCardsContainer;
        [SerializeField] private ShopItemCardWidget _cardPrefab;
        
        /// <summary>
        /// One card is shown per entry, in list order; a duplicate entry gives a duplicate card.
        /// </summary>
        [SerializeField] private List<ShopItemSO> _availableShopItems = new();

        [Header("Sounds")]
        [SerializeField] private SoundData _sellSound;
        [SerializeField] private SoundData _purchaseSound;

        /// <summary>
        /// Widget pools reused across refreshes; they grow to the largest size needed and never
        /// shrink.
        /// </summary>
        private readonly List<InventorySlotWidget> _spawnedSlots = new();
        private readonly List<ShopItemCardWidget> _spawnedCards = new();
        private readonly CompositeDisposable _disposables = new();

        private IPlayerRegistry _playerRegistry;
        private IWalletService _walletService;
        private IUIService _uiService;
        private IAudioService _audioService;
        private IInputService _inputService;
        private ITradeService _tradeService;

        [Inject]
        public void Construct(
            IPlayerRegistry playerRegistry,
            IWalletService walletService,
            IUIService uiService,
            IAudioService audioService,
            IInputService inputService,
            [InjectOptional] ITradeService tradeService)
        {
            _playerRegistry = playerRegistry;
            _walletService = walletService;
            _uiService = uiService;
            _audioService = audioService;
            _inputService = inputService;
            _tradeService = tradeService;
            
            _uiService?.RegisterPopup(this);

            if (_walletService != null)
            {
                // This subscription lasts until OnDestroy, so coin changes refresh the view even
                // while the popup is hidden.
                _walletService.Coins.Subscribe(coins =>
                {
                    if (_walletCoinsText != null)
                    {
                        _walletCoinsText.text = coins.ToString();
                    }
                    RefreshAll();
                }).AddTo(_disposables);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(() => _uiService.CloseTopPopupAsync().Forget());
            }
            
            if (_tabSellButton != null)
            {
                // Both tab buttons are hidden because both panels are always shown together.
                _tabSellButton.gameObject.SetActive(false);
            }
            if (_tabShopButton != null)
            {
                _tabShopButton.gameObject.SetActive(false);
            }

            if (_sellAllButton != null)
            {
                _sellAllButton.onClick.AddListener(OnSellAllClicked);
            }
        }

        public override async UniTask ShowAsync(CancellationToken ct = default)
        {
            // The object is activated first so the refresh below fills active widgets before the
            // base show is awaited.
            gameObject.SetActive(true);

            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }

            if (_sellPanel != null) _sellPanel.SetActive(true);
            if (_shopPanel != null) _shopPanel.SetActive(true);

            RefreshAll();

            if (_shopCardsContainer != null)
            {
                var scrollRect = _shopCardsContainer.GetComponentInParent<ScrollRect>();
                if (scrollRect != null)
                {
                    // A value of 1 is the top of a vertical scroll, so each open starts at the
                    // first shop card.
                    scrollRect.verticalNormalizedPosition = 1f;
                }
            }

            await base.ShowAsync(ct);
        }

        private void SwitchTab(bool isSellTab)
        {
            // Both panels are turned on whatever isSellTab is, the same as in ShowAsync.
            if (_sellPanel != null) _sellPanel.SetActive(true);
            if (_shopPanel != null) _shopPanel.SetActive(true);
            RefreshAll();
        }

        public void RefreshAll()
        {
            // No player yet, either no holder or a null current value, means nothing is redrawn.
            if (_playerRegistry == null || _playerRegistry.CurrentPlayer == null)
            {
                return;
            }

            var player = _playerRegistry.CurrentPlayer.CurrentValue;
            if (player == null)
            {
                return;
            }

            RefreshSellTab(player);
            RefreshShopTab(player);
        }

        private void RefreshSellTab(IPlayerFacade player)
        {
            if (player.Inventory == null)
            {
                return;
            }

            var slots = player.Inventory.Slots;
            int currentMax = player.Inventory.MaxSlots.CurrentValue;

            // Отрисовка сеток инвентаря
            if (_inventorySlotsContainer != null && _slotPrefab != null)
            {
                // Example: max slots 12 with 8 spawned widgets creates 4 more; if max later drops
                // to 8, the last 4 are hidden instead.
                while (_spawnedSlots.Count < currentMax)
                {
                    var widget = Instantiate(_slotPrefab, _inventorySlotsContainer);
                    _spawnedSlots.Add(widget);
                }

                for (int i = 0; i < _spawnedSlots.Count; i++)
                {
                    if (i < currentMax)
                    {
                        _spawnedSlots[i].gameObject.SetActive(true);
                        // Indexes Slots up to currentMax - 1, so the inventory's slot list must
                        // hold at least MaxSlots entries.
                        _spawnedSlots[i].SetData(slots[i], showPrice: true);
                    }
                    else
                    {
                        _spawnedSlots[i].gameObject.SetActive(false);
                    }
                }
            }

            // Выручка
            int totalValue = _tradeService != null ? _tradeService.CalculateTotalValue(player.Inventory) : CalculateTotalFallback(player.Inventory, currentMax);

            // The total comes from the trade service when it exists, otherwise from
            // CalculateTotalFallback over the active slots.
            if (_totalEarnText != null)
            {
                _totalEarnText.text = $"Выручка: {totalValue} монет";
            }

            if (_sellAllButton != null)
            {
                // Sell-all is enabled only when the total is positive; an inventory holding only
                // zero-price items leaves it disabled.
                _sellAllButton.interactable = totalValue > 0;
            }
        }

        private int CalculateTotalFallback(IInventoryService inventory, int maxSlots)
        {
            int total = 0;
            var slots = inventory.Slots;
            // Stops at the smaller of maxSlots and the slot count, so slots beyond the active
            // capacity add nothing. Example: a slot with SellPrice 5 and Count 3 adds 15.
            for (int i = 0; i < maxSlots && i < slots.Count; i++)
            {
                if (!slots[i].IsEmpty && slots[i].Item.Value != null)
                {
                    total += slots[i].Item.Value.SellPrice * slots[i].Count.Value;
                }
            }
            return total;
        }

        private void RefreshShopTab(IPlayerFacade player)
        {
            if (_shopCardsContainer != null && _cardPrefab != null)
            {
                while (_spawnedCards.Count < _availableShopItems.Count)
                {
                    var card = Instantiate(_cardPrefab, _shopCardsContainer);
                    _spawnedCards.Add(card);
                }

                for (int i = 0; i < _spawnedCards.Count; i++)
                {
                    if (i < _availableShopItems.Count)
                    {
                        _spawnedCards[i].gameObject.SetActive(true);
                        // Cards are rebound on every refresh; after a purchase the card's callback
                        // plays the purchase sound and redraws both sections.
                        _spawnedCards[i].Bind(_availableShopItems[i], player, _walletService, () =>
                        {
                            if (_audioService != null && _purchaseSound != null)
                            {
                                _audioService.PlaySfx(_purchaseSound);
                            }
                            RefreshAll();
                        });
                    }
                    else
                    {
                        _spawnedCards[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        private void OnSellAllClicked()
        {
            if (_playerRegistry == null) return;
            var player = _playerRegistry.CurrentPlayer.CurrentValue;
            if (player == null || player.Inventory == null) return;

            int earned = _tradeService != null ? _tradeService.SellAll(player.Inventory) : SellAllFallback(player.Inventory);
            
            // The sound and button punch run only when something was earned, but the view is
            // refreshed in every case.
            if (earned > 0)
            {
                if (_audioService != null && _sellSound != null)
                {
                    _audioService.PlaySfx(_sellSound);
                }
                
                if (_sellAllButton != null)
                {
                    // Killing the running tween first keeps fast repeated clicks from stacking
                    // scale punches; SetLink ties the new tween's lifetime to this popup's
                    // GameObject.
                    _sellAllButton.transform.DOKill();
                    _sellAllButton.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10).SetLink(gameObject);
                }
            }
            
            RefreshAll();
        }

        private int SellAllFallback(IInventoryService inventory)
        {
            // Empties the inventory and returns item/count pairs. Example: (price 4, count 2) and
            // (price 10, count 1) give 18 coins; entries with a null item add nothing.
            var items = inventory.ClearAndGetAll();
            int totalCoins = 0;
            foreach (var entry in items)
            {
                if (entry.Item1 != null)
                {
                    totalCoins += entry.Item1.SellPrice * entry.Item2;
                }
            }
            // Coins go to the wallet only when the total is positive and a wallet service is
            // present.
            if (totalCoins > 0 && _walletService != null)
            {
                _walletService.AddCoins(totalCoins);
            }
            return totalCoins;
        }

        private void OnDestroy()
        {
            // Disposes the coin subscription made in Construct.
            _disposables.Dispose();
            _uiService?.UnregisterPopup(this);
        }
    }
}
