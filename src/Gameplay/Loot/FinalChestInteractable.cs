/*
 * Shows a one-time reward chest only at night and pays out when the player opens it while holding
 * a metal detector unlocked at tier 4 or higher. A single derived rule decides visibility: the
 * chest is not yet claimed, a cycle has been injected, and the phase is Night. That rule drives
 * detection, the prompt, the collider and every child renderer, and it is recomputed in Awake, on
 * each day-phase change and right after a claim. Opening the chest adds the reward's SellPrice to
 * the wallet. When a VictoryPopupView is registered, it also closes the open popups and shows the
 * victory popup.
 */
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Interaction;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.UI.Audit;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Loot
{
    [RequireComponent(typeof(Collider))]
    public sealed class FinalChestInteractable : MonoBehaviour, IInteractable, IDetectable
    {
        [SerializeField] private LootItemData? _reward;

        private readonly CompositeDisposable _disposables = new();

        private IDayNightCycle? _cycle;
        private IPlayerRegistry? _playerRegistry;
        private IWalletService? _wallet;
        private IUIService? _uiService;
        /// <summary>
        /// Filled in Awake with inactive children included, so renderers under disabled children
        /// are switched along with the rest.
        /// </summary>
        private Renderer[] _renderers = null!;
        private Collider? _collider;
        private bool _claimed;

        public Vector3 Position => transform.position;
        // Sapper detector signal mapping —
        // The chest as high-value metal object maps to HighValue signal type (GDD §7.5).
        public MetalSignalType SignalType => MetalSignalType.HighValue;
        // Required detector tier to locate final chest is Tier 4 (Pro/Sapper).
        public int DepthTier => 4;
        public bool IsDetectable => IsVisible;
        public bool IsPromptAvailable => IsVisible;
        public string PromptText => HasRequiredDetector ? "[E] Открыть сундук" : "Нужен детектор IV";

        /// <summary>
        /// Stays false until Construct supplies the cycle, so if Awake runs first the chest starts
        /// hidden and without an active collider.
        /// </summary>
        private bool IsVisible => !_claimed && _cycle != null && _cycle.CurrentPhase.CurrentValue == DayPhase.Night;

        private bool HasRequiredDetector
        {
            get
            {
                // Any missing link in the chain (no registry, no current player, no tools) gives
                // false. The detector must be both unlocked and at tier 4 or above, so a tier 3
                // detector shows the second prompt text and Interact does nothing.
                PlayerToolController? toolController = _playerRegistry?.CurrentPlayer.CurrentValue?.Tools;
                return toolController != null
                    && toolController.IsToolUnlocked(ToolType.MetalDetector)
                    && toolController.GetTool(ToolType.MetalDetector)?.CurrentTier >= 4;
            }
        }

        private void Awake()
        {
            _renderers = GetComponentsInChildren<Renderer>(true);
            _collider = GetComponent<Collider>();
            RefreshVisibility();
        }

        [Inject]
        public void Construct(IDayNightCycle cycle, IPlayerRegistry playerRegistry, IWalletService wallet, IUIService uiService)
        {
            _cycle = cycle;
            _playerRegistry = playerRegistry;
            _wallet = wallet;
            _uiService = uiService;
            // Every phase change re-runs RefreshVisibility, so the chest appears at night and
            // disappears by day. The subscription ends when _disposables is disposed in OnDestroy.
            _cycle.CurrentPhase.Subscribe(_ => RefreshVisibility()).AddTo(_disposables);
        }

        public void Interact()
        {
            if (!IsVisible || !HasRequiredDetector || _reward == null)
            {
                return;
            }

            // Set before paying, so IsVisible turns false and any repeat Interact stops at the
            // guard above instead of paying twice.
            _claimed = true;
            _wallet!.AddCoins(_reward.SellPrice);
            RefreshVisibility();

            if (_uiService!.IsPopupRegistered<VictoryPopupView>())
            {
                // Runs without being awaited, so the payout and hiding above are already done
                // while the popups close and the victory popup opens.
                ShowVictoryAsync(_reward.SellPrice).Forget();
            }
        }

        private async UniTask ShowVictoryAsync(int reward)
        {
            await _uiService!.CloseAllPopupsAsync();
            VictoryPopupView popup = await _uiService.OpenPopupAsync<VictoryPopupView>();
            popup.SetReward(reward);
        }

        private void RefreshVisibility()
        {
            bool visible = IsVisible;
            if (_collider != null)
            {
                _collider.enabled = visible;
            }

            if (_renderers == null)
            {
                return;
            }

            foreach (Renderer renderer in _renderers)
            {
                renderer.enabled = visible;
            }
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
        }
    }
}
