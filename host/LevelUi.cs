// The host's stand-in for the level scene's UI: the Canvas with every popup and HUD widget, their
// serialized fields and the prefabs they instantiate, as SampleScene would hold them.
using System.Linq;
using BeachChaos.Gameplay.UI;
using BeachChaos.Gameplay.UI.Audit;
using BeachChaos.Gameplay.UI.Inventory;
using BeachChaos.Gameplay.UI.Rules;
using BeachChaos.Gameplay.UI.Shop;
using BeachChaos.Gameplay.UI.Widgets;
using BeachChaos.Infrastructure.Installers;
using BeachChaos.UI.DayNight;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeachChaos.Host
{
    /// <summary>
    /// Builds the level's Canvas: HUD widgets that start active, popups saved inactive (they only
    /// appear through the UI service), and the slot and card prefabs the popups clone.
    /// </summary>
    public static class LevelUi
    {
        /// <summary>
        /// Builds the level's Canvas with every popup and HUD widget, and sets the LevelInstaller's
        /// UI fields.
        /// </summary>
        public static void Build(LevelInstaller installer)
        {
            // The Canvas is a root object, and every HUD widget and popup below is parented under
            // it.
            var canvas = SceneKit.Ui("Canvas", null).transform;
            canvas.gameObject.AddComponent<Canvas>();

            // HUD
            var dayNightHud = SceneKit.Ui("DayNightHud", canvas);
            // Game.IsVisible treats a CanvasGroup alpha of 0.01 or less as hidden for everything
            // beneath it. This group's alpha therefore decides whether the day-night texts appear
            // in Screen.
            dayNightHud.AddComponent<CanvasGroup>();
            var dayNight = SceneKit.Add<DayNightUI>(dayNightHud,
                "_phaseChangeSound", "Sound/SoundData_PhaseChange");
            var toolbelt = SceneKit.Ui("Toolbelt", canvas);
            var slotsContainer = SceneKit.Ui("SlotsContainer", toolbelt.transform);
            // The template sits inside the container it will be cloned into and has its own
            // CanvasGroup. Fading that group hides the template from Screen while it stays active.
            var slotTemplate = SceneKit.Ui("SlotTemplate", slotsContainer.transform);
            slotTemplate.AddComponent<CanvasGroup>();
            var toolbeltWidget = SceneKit.Add<ToolbeltWidget>(toolbelt,
                "_slotsContainer", slotsContainer.transform,
                "_slotTemplate", SceneKit.Add<ToolSlotWidget>(slotTemplate),
                "_handsIcon", "Icons/Hands",
                "_shovelIcon", "Icons/Shovel",
                "_detectorIcon", "Icons/MetalDetector");
            // The wallet and inventory counters each receive a sound path. The prompt and hints
            // widgets get no fields.
            var wallet = SceneKit.Add<WalletCounterWidget>(SceneKit.Ui("WalletCounter", canvas),
                "_coinEarnSound", "Sound/SoundData_Coin");
            var inventoryCounter = SceneKit.Add<InventoryCounterWidget>(SceneKit.Ui("InventoryCounter", canvas),
                "_itemCollectedSound", "Sound/SoundData_Collect");
            var prompt = SceneKit.Add<InteractionPromptWidget>(SceneKit.Ui("InteractionPrompt", canvas));
            var hints = SceneKit.Add<ControlHintsWidget>(SceneKit.Ui("ControlHints", canvas));

            // Shop: the sell panel and the upgrade list are shown side by side.
            var shop = Popup("ShopPopup", canvas, "Лавка");
            // The sell panel and the upgrade panel are siblings under the popup. Only the upgrade
            // panel gets a ScrollRect.
            var sellPanel = SceneKit.Ui("SellPanel", shop.transform);
            NewText(sellPanel.transform, "SellTitle", "Продажа находок");
            var shopPanel = SceneKit.Ui("ShopPanel", shop.transform);
            shopPanel.AddComponent<ScrollRect>();
            NewText(shopPanel.transform, "ShopTitle", "Улучшения");
            // The slot and card prefabs come from Engine.CreatePrefab and are not placed under the
            // Canvas. Six shop item paths are listed, and the sell and purchase sounds are
            // separate paths.
            var shopPopup = SceneKit.Add<ShopPopupView>(shop,
                "_closeButton", NewButton(shop.transform, "CloseButton", "Закрыть"),
                "_sellPanel", sellPanel,
                "_shopPanel", shopPanel,
                "_inventorySlotsContainer", SceneKit.Ui("InventorySlotsContainer", sellPanel.transform).transform,
                "_totalEarnText", NewText(sellPanel.transform, "TotalEarnText", "Выручка: 0 монет"),
                "_sellAllButton", NewButton(sellPanel.transform, "SellAllButton", "Продать всё"),
                "_shopCardsContainer", SceneKit.Ui("ShopCardsContainer", shopPanel.transform).transform,
                "_slotPrefab", SlotPrefab(),
                "_cardPrefab", SceneKit.Add<ShopItemCardWidget>(Prefab("ShopItemCard")),
                "_availableShopItems", new[] { "Shop/ShopItem_Shovel", "Shop/ShopItem_MetalDetector", "Shop/ShopItem_Backpack", "Shop/ShopItem_SilentMode", "Shop/ShopItem_ValuableFilter", "Shop/ShopItem_Amenities" },
                "_sellSound", "Sound/SoundData_Coin",
                "_purchaseSound", "Sound/SoundData_Purchase");

            // Inventory: six pockets always, plus one bag layout per upgraded capacity.
            var inventory = Popup("InventoryPopup", canvas, "Инвентарь");
            // The pocket anchors Pocket1 to Pocket6 go under this root, from Enumerable.Range(1,
            // 6).
            var pockets = SceneKit.Ui("PocketsRoot", inventory.transform);
            // Capacities of 12, 16 and 20 give bags with 6, 10 and 14 slot anchors, since
            // BagPreset subtracts the six pockets.
            var bagPresets = new[] { 12, 16, 20 }.Select(capacity => BagPreset(inventory.transform, capacity)).ToArray();
            // SlotPrefab runs again here, so the inventory gets a separate InventorySlot prefab
            // from the shop's.
            var inventoryPopup = SceneKit.Add<InventoryPopupView>(inventory,
                "_slotPrefab", SlotPrefab(),
                "_pocketsRoot", pockets,
                "_pocketAnchors", Enumerable.Range(1, 6).Select(i => SceneKit.Ui("Pocket" + i, pockets.transform).transform).ToArray(),
                "_bagPresets", bagPresets);

            // Four rule cards give eight option buttons, each named after its rule and option
            // index.
            var rules = Popup("RulesPopup", canvas, "Правила пляжа");
            var rulesPopup = SceneKit.Add<RulesPopupView>(rules,
                "_closeButton", NewButton(rules.transform, "CloseButton", "Закрыть"),
                "_swimmingCard", RuleCard(rules.transform, "Swimming", "Купание", "Разрешено", "Запрещено"),
                "_alcoholCard", RuleCard(rules.transform, "Alcohol", "Алкоголь", "Разрешён", "Запрещён"),
                "_musicCard", RuleCard(rules.transform, "Music", "Громкая музыка", "Разрешена", "Запрещена"),
                "_ticketPriceCard", RuleCard(rules.transform, "TicketPrice", "Цена билета", "Обычный: 5$", "Повышенный: 10$"),
                "_pageSound", "Sound/SoundData_PageFlip");

            // The report and victory popups have a title and a single button each.
            var report = Popup("DayReportPopup", canvas, "Итоги дня");
            var dayReportPopup = SceneKit.Add<DayReportPopupView>(report,
                "_nextDayButton", NewButton(report.transform, "NextDayButton", "Следующий день"));

            var victory = Popup("VictoryPopup", canvas, "Победа!");
            var victoryPopup = SceneKit.Add<VictoryPopupView>(victory,
                "_continueButton", NewButton(victory.transform, "ContinueButton", "Продолжить"));

            // Pause: the volume settings panel opens from its tab button, so it is saved hidden.
            var pause = Popup("PausePopup", canvas, "Пауза");
            // The sliders and percent texts are built inside this panel, so hiding the panel hides
            // all six along with it.
            var settings = SceneKit.Ui("SettingsPanel", pause.transform);
            var pausePopup = SceneKit.Add<PausePopupView>(pause,
                "_resumeButton", NewButton(pause.transform, "ResumeButton", "Продолжить"),
                "_howToPlayButton", NewButton(pause.transform, "HowToPlayButton", "Как играть"),
                "_settingsTabButton", NewButton(pause.transform, "SettingsTabButton", "Настройки"),
                "_mainMenuButton", NewButton(pause.transform, "MainMenuButton", "Главное меню"),
                "_settingsPanel", settings,
                "_masterSlider", NewSlider(settings.transform, "MasterSlider", "Общая громкость"),
                "_masterPercentText", NewText(settings.transform, "MasterPercentText", "100%"),
                "_musicSlider", NewSlider(settings.transform, "MusicSlider", "Музыка"),
                "_musicPercentText", NewText(settings.transform, "MusicPercentText", "100%"),
                "_sfxSlider", NewSlider(settings.transform, "SfxSlider", "Звуки"),
                "_sfxPercentText", NewText(settings.transform, "SfxPercentText", "100%"));
            // The panel is switched off only once its fields are set. FindObjectsByType skips
            // inactive objects, so Game's slide command reports no active slider until the tab
            // opens the panel.
            settings.SetActive(false);

            var howToPlay = Popup("HowToPlayPopup", canvas, "Как играть");
            // This text contains newlines, which Game.Screen prints as " / " after stripping
            // rich-text tags.
            NewText(howToPlay.transform, "InstructionsText",
                "Собирай мусор и находки: копай лопатой, ищи металл детектором.\n" +
                "Продавай находки в лавке и покупай улучшения.\n" +
                "У стенда правил выбирай, что разрешено на пляже; рубильник закрывает день и начинает новый.\n" +
                "Свисток [F] — для нарушителей и тонущих. Вечером ждёт отчёт о доходах и штрафах.");
            var howToPlayPopup = SceneKit.Add<HowToPlayPopupView>(howToPlay,
                "_closeButton", NewButton(howToPlay.transform, "CloseButton", "Понятно"));

            // All seven popups are switched off after their views are added. Until one is shown,
            // none of its buttons, texts or sliders can be found by Game's click, slide or screen.
            foreach (var popup in new[] { shop, inventory, rules, report, victory, pause, howToPlay })
                popup.SetActive(false);

            // There are thirteen fields, one for each of the seven popups and six HUD widgets
            // built above.
            SceneKit.Set(installer, "_shopPopup", shopPopup);
            SceneKit.Set(installer, "_inventoryPopup", inventoryPopup);
            SceneKit.Set(installer, "_rulesPopup", rulesPopup);
            SceneKit.Set(installer, "_dayReportPopup", dayReportPopup);
            SceneKit.Set(installer, "_victoryPopup", victoryPopup);
            SceneKit.Set(installer, "_pausePopup", pausePopup);
            SceneKit.Set(installer, "_howToPlayPopup", howToPlayPopup);
            SceneKit.Set(installer, "_dayNightUI", dayNight);
            SceneKit.Set(installer, "_toolbeltWidget", toolbeltWidget);
            SceneKit.Set(installer, "_walletWidget", wallet);
            SceneKit.Set(installer, "_inventoryCounterWidget", inventoryCounter);
            SceneKit.Set(installer, "_interactionPromptWidget", prompt);
            SceneKit.Set(installer, "_controlHintsWidget", hints);
        }

        /// <summary>
        /// Every popup gets a first child text named Title, so Screen lists each shown popup's
        /// title as text Title.
        /// </summary>
        private static GameObject Popup(string name, Transform canvas, string title)
        {
            var popup = SceneKit.Ui(name, canvas);
            NewText(popup.transform, "Title", title);
            return popup;
        }

        /// <summary>
        /// The text is set when the object is created, which is why the percent texts read 100%
        /// from the start.
        /// </summary>
        private static TextMeshProUGUI NewText(Transform parent, string name, string text)
        {
            var label = SceneKit.Ui(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// Three buttons share the name CloseButton: in the shop, rules and how-to-play popups.
        /// Game.Click's one-based index tells them apart when more than one is active.
        /// </summary>
        private static Button NewButton(Transform parent, string name, string caption)
        {
            var button = SceneKit.Ui(name, parent).AddComponent<Button>();
            NewText(button.transform, "Label", caption);
            return button;
        }

        /// <summary>
        /// The caption is a separate sibling text named after the slider plus Label, created before
        /// the slider. The slider starts at 1, matching the 100% texts beside it.
        /// </summary>
        private static Slider NewSlider(Transform parent, string name, string caption)
        {
            NewText(parent, name + "Label", caption);
            var slider = SceneKit.Ui(name, parent).AddComponent<Slider>();
            slider.value = 1f;
            return slider;
        }

        /// <summary>
        /// A prefab asset whose children are UI objects.
        /// </summary>
        private static GameObject Prefab(string name)
        {
            // The RectTransform is added right after creation, so the prefab's UI children hang
            // under a UI root.
            var prefab = Engine.CreatePrefab(name);
            prefab.AddComponent<RectTransform>();
            return prefab;
        }

        private static InventorySlotWidget SlotPrefab()
        {
            // Each call makes a new InventorySlot prefab instead of sharing one.
            return SceneKit.Add<InventorySlotWidget>(Prefab("InventorySlot"));
        }

        /// <summary>
        /// A bag artwork with an anchor for each slot past the six pockets, hidden until bought.
        /// </summary>
        private static InventoryLayoutPreset BagPreset(Transform parent, int capacity)
        {
            // For capacity 12 the loop makes Slot1 to Slot6; for 20 it makes Slot1 to Slot14.
            // AutoCollectAnchors runs after these children exist and before the bag is switched
            // off.
            var bag = SceneKit.Ui("BagLayout" + capacity, parent);
            for (int i = 1; i <= capacity - 6; i++)
                SceneKit.Ui("Slot" + i, bag.transform);
            var preset = SceneKit.Add<InventoryLayoutPreset>(bag, "_targetCapacity", capacity);
            preset.AutoCollectAnchors();
            bag.SetActive(false);
            return preset;
        }

        /// <summary>
        /// A rule card with two option buttons named after the rule, so all eight can be told apart.
        /// </summary>
        private static RuleCardWidget RuleCard(Transform parent, string rule, string title, string option0, string option1)
        {
            // The field list is _titleText plus three pairs from each option, four name/value
            // pairs in all, flattened into one array for Add.
            var card = SceneKit.Ui(rule + "Card", parent);
            var fields = new object[] { "_titleText", NewText(card.transform, "TitleText", title) }
                .Concat(Option(card.transform, rule, 0, option0))
                .Concat(Option(card.transform, rule, 1, option1));
            return SceneKit.Add<RuleCardWidget>(card, fields.ToArray());
        }

        private static object[] Option(Transform card, string rule, int index, string caption)
        {
            // The Button and the Image sit on one object named, for example,
            // SwimmingOption1Button, with a Label text child. The three field names carry the
            // option's index, such as _option1Button, _option1Bg and _option1Text.
            var button = SceneKit.Ui($"{rule}Option{index}Button", card);
            return new object[]
            {
                $"_option{index}Button", button.AddComponent<Button>(),
                $"_option{index}Bg", button.AddComponent<Image>(),
                $"_option{index}Text", NewText(button.transform, "Label", caption),
            };
        }
    }
}
