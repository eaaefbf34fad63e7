/*
 * Hands the level's popup and HUD views to the UI service when the scene container starts, and
 * takes the popups back when it is disposed. Every view is injected optionally, so any one may be
 * missing from the scene and is then skipped. Zenject calls Initialize after construction and
 * Dispose on teardown, and both do nothing when no UI service was injected. Popups go through
 * RegisterPopup and widgets through RegisterHud, each keyed by its concrete type.
 */
using System;
using Zenject;
using BeachChaos.Services.UI;
using BeachChaos.Gameplay.UI.Shop;
using BeachChaos.Gameplay.UI.Inventory;
using BeachChaos.Gameplay.UI.Rules;
using BeachChaos.Gameplay.UI.Audit;
using BeachChaos.Gameplay.UI.Widgets;

namespace BeachChaos.Gameplay.UI
{
    /// <summary>
    /// Bound as IInitializable and IDisposable so the container drives its two phases; it holds no
    /// state beyond the injected references.
    /// </summary>
    public class LevelUIInitializer : IInitializable, IDisposable
    {
        private readonly IUIService _uiService;
        private readonly ShopPopupView _shopPopup;
        private readonly InventoryPopupView _inventoryPopup;
        private readonly RulesPopupView _rulesPopup;
        private readonly DayReportPopupView _dayReportPopup;
        private readonly VictoryPopupView _victoryPopup;
        private readonly PausePopupView _pausePopup;
        private readonly HowToPlayPopupView _howToPlayPopup;
        private readonly ToolbeltWidget _toolbeltWidget;
        private readonly WalletCounterWidget _walletWidget;
        private readonly InventoryCounterWidget _inventoryCounterWidget;
        private readonly InteractionPromptWidget _interactionPromptWidget;
        private readonly ControlHintsWidget _controlHintsWidget;

        /// <summary>
        /// Each view parameter defaults to null through InjectOptional, so a level that lacks, say,
        /// a shop popup still resolves this class and simply registers fewer views.
        /// </summary>
        public LevelUIInitializer(
            IUIService uiService,
            [InjectOptional] ShopPopupView shopPopup = null,
            [InjectOptional] InventoryPopupView inventoryPopup = null,
            [InjectOptional] RulesPopupView rulesPopup = null,
            [InjectOptional] DayReportPopupView dayReportPopup = null,
            [InjectOptional] VictoryPopupView victoryPopup = null,
            [InjectOptional] PausePopupView pausePopup = null,
            [InjectOptional] HowToPlayPopupView howToPlayPopup = null,
            [InjectOptional] ToolbeltWidget toolbeltWidget = null,
            [InjectOptional] WalletCounterWidget walletWidget = null,
            [InjectOptional] InventoryCounterWidget inventoryCounterWidget = null,
            [InjectOptional] InteractionPromptWidget interactionPromptWidget = null,
            [InjectOptional] ControlHintsWidget controlHintsWidget = null)
        {
            _uiService = uiService;
            _shopPopup = shopPopup;
            _inventoryPopup = inventoryPopup;
            _rulesPopup = rulesPopup;
            _dayReportPopup = dayReportPopup;
            _victoryPopup = victoryPopup;
            _pausePopup = pausePopup;
            _howToPlayPopup = howToPlayPopup;
            _toolbeltWidget = toolbeltWidget;
            _walletWidget = walletWidget;
            _inventoryCounterWidget = inventoryCounterWidget;
            _interactionPromptWidget = interactionPromptWidget;
            _controlHintsWidget = controlHintsWidget;
        }

        /// <summary>
        /// Registers seven popup types and five HUD types, each only if its instance was injected;
        /// the type argument is what callers such as PausePopupView later pass to look up or open
        /// the view.
        /// </summary>
        public void Initialize()
        {
            if (_uiService == null)
            {
                return;
            }

            if (_shopPopup != null)
            {
                _uiService.RegisterPopup<ShopPopupView>(_shopPopup);
            }

            if (_inventoryPopup != null)
            {
                _uiService.RegisterPopup<InventoryPopupView>(_inventoryPopup);
            }

            if (_rulesPopup != null)
            {
                _uiService.RegisterPopup<RulesPopupView>(_rulesPopup);
            }

            if (_dayReportPopup != null)
            {
                _uiService.RegisterPopup<DayReportPopupView>(_dayReportPopup);
            }

            if (_victoryPopup != null)
            {
                _uiService.RegisterPopup<VictoryPopupView>(_victoryPopup);
            }

            if (_pausePopup != null)
            {
                _uiService.RegisterPopup<PausePopupView>(_pausePopup);
            }

            // HowToPlayPopupView and PausePopupView also register themselves in their own
            // Construct, so the service receives the same instance twice for these two types.
            if (_howToPlayPopup != null)
            {
                _uiService.RegisterPopup<HowToPlayPopupView>(_howToPlayPopup);
            }

            // Widgets go through RegisterHud instead of RegisterPopup and, unlike the popups, get
            // no matching call in Dispose.
            if (_toolbeltWidget != null)
            {
                _uiService.RegisterHud<ToolbeltWidget>(_toolbeltWidget);
            }

            if (_walletWidget != null)
            {
                _uiService.RegisterHud<WalletCounterWidget>(_walletWidget);
            }

            if (_inventoryCounterWidget != null)
            {
                _uiService.RegisterHud<InventoryCounterWidget>(_inventoryCounterWidget);
            }

            if (_interactionPromptWidget != null)
            {
                _uiService.RegisterHud<InteractionPromptWidget>(_interactionPromptWidget);
            }

            if (_controlHintsWidget != null)
            {
                _uiService.RegisterHud<ControlHintsWidget>(_controlHintsWidget);
            }
        }

        /// <summary>
        /// Undoes the popup half of Initialize with the same null checks, so each popup is
        /// unregistered only if it was injected; HUD registrations are left as they are.
        /// </summary>
        public void Dispose()
        {
            // Mirrors the guard in Initialize: without a service nothing was registered, so there
            // is nothing to undo.
            if (_uiService == null)
            {
                return;
            }

            if (_shopPopup != null)
            {
                _uiService.UnregisterPopup<ShopPopupView>(_shopPopup);
            }

            if (_inventoryPopup != null)
            {
                _uiService.UnregisterPopup<InventoryPopupView>(_inventoryPopup);
            }

            if (_rulesPopup != null)
            {
                _uiService.UnregisterPopup<RulesPopupView>(_rulesPopup);
            }

            if (_dayReportPopup != null)
            {
                _uiService.UnregisterPopup<DayReportPopupView>(_dayReportPopup);
            }

            if (_victoryPopup != null)
            {
                _uiService.UnregisterPopup<VictoryPopupView>(_victoryPopup);
            }

            if (_pausePopup != null)
            {
                _uiService.UnregisterPopup<PausePopupView>(_pausePopup);
            }

            // The pause and how-to-play popups also unregister themselves in OnDestroy, so these
            // two can reach UnregisterPopup twice during teardown.
            if (_howToPlayPopup != null)
            {
                _uiService.UnregisterPopup<HowToPlayPopupView>(_howToPlayPopup);
            }
        }
    }
}
