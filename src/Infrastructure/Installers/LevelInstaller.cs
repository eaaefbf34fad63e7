/*
 * Wires one beach level into the Zenject container from objects assigned in the inspector.
 * InstallBindings registers three groups: the level state machine with its cycle and audio
 * coordinators, then the UI popups and HUD widgets with their initializer, then the gameplay
 * services. Config assets and scene views are registered only when their inspector slot is filled.
 * Most services are bound either way; the zone spawner and the starter litter service are the
 * exceptions and exist only with their asset. Bindings marked NonLazy are built when the container
 * starts, and the rest only when something resolves them.
 */
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Rules;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.Shop;
using BeachChaos.Gameplay.UI;
using BeachChaos.Gameplay.UI.Inventory;
using BeachChaos.Gameplay.UI.Shop;
using BeachChaos.Gameplay.UI.Widgets;
using BeachChaos.Gameplay.UI.Rules;
using BeachChaos.Gameplay.UI.Audit;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Services.Audio;
using BeachChaos.Services.LevelState;
using BeachChaos.UI.DayNight;
using UnityEngine;
using Zenject;

namespace BeachChaos.Infrastructure.Installers
{
    public class LevelInstaller : MonoInstaller
    {
        /// <summary>
        /// Inspector slots for config assets and scene views; any of them may be left empty, and
        /// the matching registration below is then skipped.
        /// </summary>
        [Header("Digging & Spawner")]
        [SerializeField] private DigSpotSpawnerConfigSO _digSpotSpawnerConfig;
        [SerializeField] private LootSpawnerConfigSO _lootSpawnerConfig;
        [SerializeField] private BeachZoneConfigSO _zoneConfig;

        [Header("Beach Rules & Audit")]
        [SerializeField] private BeachRulesDatabaseSO _beachRulesDatabase;
        [SerializeField] private BeachAuditConfigSO _beachAuditConfig;

        [Header("Economy")]
        [SerializeField] private WalletConfigSO _walletConfig;
        /// <summary>
        /// Handed to StarterLitterService as an extra argument rather than registered as a
        /// container binding.
        /// </summary>
        [SerializeField] private LootItemData _starterLitterItem;

        [Header("UI Popups")]
        [SerializeField] private ShopPopupView _shopPopup;
        [SerializeField] private InventoryPopupView _inventoryPopup;
        [SerializeField] private RulesPopupView _rulesPopup;
        [SerializeField] private DayReportPopupView _dayReportPopup;
        [SerializeField] private VictoryPopupView _victoryPopup;
        [SerializeField] private PausePopupView _pausePopup;
        [SerializeField] private HowToPlayPopupView _howToPlayPopup;

        [Header("HUD Widgets")]
        [SerializeField] private DayNightUI _dayNightUI;
        [SerializeField] private ToolbeltWidget _toolbeltWidget;
        [SerializeField] private WalletCounterWidget _walletWidget;
        [SerializeField] private InventoryCounterWidget _inventoryCounterWidget;
        [SerializeField] private InteractionPromptWidget _interactionPromptWidget;
        [SerializeField] private ControlHintsWidget _controlHintsWidget;

        [Header("Stands & Checkpoint")]
        [SerializeField] private ShopStandView _shopStand;
        [SerializeField] private RulesStandView _rulesStand;
        [SerializeField] private CheckpointView _checkpointView;
        [SerializeField] private CheckpointConfigSO _checkpointConfig;
        [SerializeField] private BeachAmenityView _amenityView;

        /// <summary>
        /// Splits registration into three groups; every bind uses AsSingle, so each type listed
        /// resolves to one shared instance for this container.
        /// </summary>
        public override void InstallBindings()
        {
            InstallLevelStateMachine();
            InstallUI();
            InstallGameplayServices();
        }

        private void InstallLevelStateMachine()
        {
            // BindInterfacesAndSelfTo exposes the concrete type and each interface it implements
            // as that one instance; unlike the next two lines, it is built only on first resolve.
            Container.BindInterfacesAndSelfTo<LevelStateMachine>().AsSingle();
            // NonLazy, so the coordinator is constructed at container startup even if no other
            // binding requests it.
            Container.BindInterfacesAndSelfTo<BeachCycleCoordinator>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BeachAudioCoordinator>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Each popup and widget is registered under its own concrete type, so consumers ask for
        /// the view class itself.
        /// </summary>
        private void InstallUI()
        {
            if (_shopPopup != null)
                Container.BindInstance(_shopPopup).AsSingle();
                
            if (_inventoryPopup != null)
                Container.BindInstance(_inventoryPopup).AsSingle();
                
            if (_rulesPopup != null)
                Container.BindInstance(_rulesPopup).AsSingle();
                
            if (_dayReportPopup != null)
                Container.BindInstance(_dayReportPopup).AsSingle();
                
            if (_victoryPopup != null)
                Container.BindInstance(_victoryPopup).AsSingle();
                
            if (_pausePopup != null)
                Container.BindInstance(_pausePopup).AsSingle();
                
            if (_howToPlayPopup != null)
                Container.BindInstance(_howToPlayPopup).AsSingle();
                
            // Stands are injected in place with QueueForInject rather than bound: they receive
            // their dependencies, but nothing can resolve them from the container.
            if (_shopStand != null)
                Container.QueueForInject(_shopStand);
                
            if (_rulesStand != null)
                Container.QueueForInject(_rulesStand);
                
            if (_dayNightUI != null)
                Container.BindInstance(_dayNightUI).AsSingle();
                
            if (_toolbeltWidget != null)
                Container.BindInstance(_toolbeltWidget).AsSingle();
                
            if (_walletWidget != null)
                Container.BindInstance(_walletWidget).AsSingle();
                
            if (_inventoryCounterWidget != null)
                Container.BindInstance(_inventoryCounterWidget).AsSingle();
                
            if (_interactionPromptWidget != null)
                Container.BindInstance(_interactionPromptWidget).AsSingle();
                
            if (_controlHintsWidget != null)
                Container.BindInstance(_controlHintsWidget).AsSingle();
                
            // NonLazy, so the initializer is created at startup even though nothing in these
            // installers resolves it.
            Container.BindInterfacesAndSelfTo<LevelUIInitializer>().AsSingle().NonLazy();
        }

        private void InstallGameplayServices()
        {
            // Gameplay services follow one pattern: bind the config asset if it is assigned, then
            // the service that may read it.
            Container.BindInterfacesAndSelfTo<PlayerRegistry>().AsSingle();
            Container.BindInterfacesAndSelfTo<BeachAmenityService>().AsSingle();
            
            // Wallet
            if (_walletConfig != null)
                Container.BindInstance(_walletConfig).AsSingle();
            // The wallet service is bound even when _walletConfig is empty.
            Container.BindInterfacesAndSelfTo<WalletService>().AsSingle();

            // Digging Spot Spawner
            if (_digSpotSpawnerConfig != null)
                Container.BindInstance(_digSpotSpawnerConfig).AsSingle();
            Container.BindInterfacesAndSelfTo<DigSpotSpawnerService>().AsSingle();

            // Beach Zone Spawner
            if (_zoneConfig != null)
            {
                Container.BindInstance(_zoneConfig).AsSingle();
                // Unlike the other spawners, the zone spawner exists only when its config is
                // assigned, and NonLazy then builds it at startup.
                Container.BindInterfacesAndSelfTo<BeachZoneSpawnerService>().AsSingle().NonLazy();
            }

            // Loot Spawner and Trade Service
            if (_lootSpawnerConfig != null)
                Container.BindInstance(_lootSpawnerConfig).AsSingle();
            Container.BindInterfacesAndSelfTo<LootSpawnerService>().AsSingle();
            Container.BindInterfacesAndSelfTo<TradeService>().AsSingle();
            
            // Starter Litter
            if (_starterLitterItem != null)
            {
                // WithArguments supplies _starterLitterItem for the service's LootItemData
                // parameter; the service is bound, and built at startup, only when that item is
                // set.
                Container.BindInterfacesAndSelfTo<StarterLitterService>().AsSingle().WithArguments(_starterLitterItem).NonLazy();
            }

            // Beach Rules & Audit
            if (_beachRulesDatabase != null)
                Container.BindInstance(_beachRulesDatabase).AsSingle();
            if (_beachAuditConfig != null)
                Container.BindInstance(_beachAuditConfig).AsSingle();
            // The rules database and audit config are registered separately, so either may be
            // missing while both services are still bound.
            Container.BindInterfacesAndSelfTo<BeachRegulationService>().AsSingle();
            Container.BindInterfacesAndSelfTo<BeachAuditService>().AsSingle();
            
            // Visitor Systems
            Container.BindInterfacesAndSelfTo<VisitorRegistry>().AsSingle();

            if (_checkpointConfig != null)
                Container.BindInstance(_checkpointConfig).AsSingle();
                
            // The checkpoint and amenity views are scene objects injected in place like the
            // stands, not made resolvable.
            if (_checkpointView != null)
                Container.QueueForInject(_checkpointView);
                
            if (_amenityView != null)
                Container.QueueForInject(_amenityView);
                
            // CheckpointController is bound whether or not the checkpoint config or view was
            // assigned.
            Container.BindInterfacesAndSelfTo<CheckpointController>().AsSingle();
        }
    }
}
