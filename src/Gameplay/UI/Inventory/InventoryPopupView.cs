/*
 * The inventory popup, opened and closed by the input service's inventory action. Each show plays
 * an open sound and rebuilds the layout: six pocket anchors, plus anchors from the bag preset
 * whose TargetCapacity matches the inventory's current MaxSlots. A pool of slot widgets is reused
 * across opens and parented onto those anchors. Each visible widget is bound to its slot's item
 * and count. Per-open bindings are cleared on hide and on rebuild, and the input subscription
 * lives until destroy.
 */
using System.Collections.Generic;
using System.Threading;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.UI.Widgets;
using BeachChaos.Services.Audio;
using BeachChaos.Services.Input;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Inventory
{
    /// <summary>
    /// Нижнее модальное окно инвентаря.
    /// Поддерживает динамические расширения: когда игрок покупает Сумку или Корзину, 
    /// появляются новые панели ячеек в центральной области.
    /// </summary>
    public class InventoryPopupView : UIPopupView
    {
        [Header("Slot Prefab")]
        [SerializeField] private InventorySlotWidget _slotPrefab;
        
        [Header("Pockets (Всегда активны, 6 точек)")]
        [SerializeField] private GameObject _pocketsRoot;
        /// <summary>
        /// Only the first six entries are used; a shorter list shows fewer pockets.
        /// </summary>
        [SerializeField] private List<Transform> _pocketAnchors = new List<Transform>(); // 6 anchors
        
        /// <summary>
        /// Each preset is a panel of extra anchors, shown only when its TargetCapacity equals the
        /// inventory's MaxSlots.
        /// </summary>
        [Header("Center Bags (Появляются при покупке улучшений)")]
        [SerializeField] private List<InventoryLayoutPreset> _bagPresets = new List<InventoryLayoutPreset>();
        
        [Header("Controls")]
        [SerializeField] private Button _dimCloseButton;
        
        [Header("Audio")]
        [SerializeField] private SoundData _openSound;

        private IPlayerRegistry _playerRegistry;
        private IUIService _uiService;
        private IInputService _inputService;
        private IAudioService _audioService;

        /// <summary>
        /// Pool that only grows; widgets beyond the current count are disabled and kept for reuse.
        /// </summary>
        private readonly List<InventorySlotWidget> _spawnedWidgets = new List<InventorySlotWidget>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Holds bindings for the current open only; the other set holds the input subscription for
        /// the popup's lifetime.
        /// </summary>
        private readonly CompositeDisposable _openDisposables = new CompositeDisposable();

        [Inject]
        public void Construct(
            IPlayerRegistry playerRegistry,
            IUIService uiService, 
            IInputService inputService,
            [InjectOptional] IAudioService audioService = null)
        {
            _playerRegistry = playerRegistry;
            _uiService = uiService;
            _inputService = inputService;
            _audioService = audioService;

            _uiService?.RegisterPopup(this);

            // Uses activeSelf as the open state: when visible, the key closes the top popup,
            // otherwise it opens this one.
            _inputService?.OnInventory.Subscribe(_ =>
            {
                if (gameObject.activeSelf)
                {
                    _uiService.CloseTopPopupAsync().Forget();
                }
                else
                {
                    _uiService.OpenPopupAsync<InventoryPopupView>().Forget();
                }
            }).AddTo(_disposables);
        }

        protected override void Awake()
        {
            base.Awake();

            if (_dimCloseButton != null)
            {
                _dimCloseButton.onClick.AddListener(() => _uiService.CloseTopPopupAsync().Forget());
            }
            
            if (_openSound == null)
            {
                // Falls back to a sound loaded from Resources when none is assigned.
                _openSound = Resources.Load<SoundData>("Sound/SoundData_ClothShake");
            }
        }

        public override async UniTask ShowAsync(CancellationToken ct = default)
        {
            // The object is activated and the base class's canvas group is fetched before the
            // layout is built and the base show runs.
            gameObject.SetActive(true);
            if (_canvasGroup == null) _canvasGroup = GetComponent<CanvasGroup>();
            
            if (_openSound != null && _audioService != null)
            {
                _audioService.PlaySfx(_openSound);
            }
            
            // The layout is rebuilt before the base show, so slots are in place when the popup
            // appears.
            RefreshLayout();
            await base.ShowAsync(ct);
        }

        public override async UniTask HideAsync(CancellationToken ct = default)
        {
            // Stops the widgets from updating while the popup is hidden.
            _openDisposables.Clear();
            await base.HideAsync(ct);
        }

        /// <summary>
        /// Перестраивает лейаут инвентаря.
        /// Карманы (первые 6 ячеек) всегда отображаются.
        /// Центральные сумки/кейсы (от 7-й ячейки до предустановленной вместимости) появляются только при покупке.
        /// </summary>
        private void RefreshLayout()
        {
            // Clearing first stops repeated opens from stacking duplicate slot subscriptions.
            _openDisposables.Clear();
            
            var player = _playerRegistry?.CurrentPlayer.CurrentValue;
            // Without a player or inventory, the layout and widgets are left as they were.
            if (player == null || player.Inventory == null) return;

            int maxSlots = player.Inventory.MaxSlots.CurrentValue;
            var slots = player.Inventory.Slots;

            // 1. Карманы (0-5 ячейки) всегда включены
            if (_pocketsRoot != null)
            {
                _pocketsRoot.SetActive(true);
            }

            // 2. Проверяем центральную сумку/кейс по результирующей вместимости.
            // Если игрок в базовой сумке (например, 8 слотов), центральный пресет НЕ активируется.
            InventoryLayoutPreset activeBagPreset = null;
            foreach (var preset in _bagPresets)
            {
                if (preset == null) continue;
                // Example: maxSlots 6 activates no preset; maxSlots 12 activates every preset with
                // TargetCapacity 12, and the last match supplies the extra anchors.
                bool shouldBeActive = (maxSlots > 6) && (preset.TargetCapacity == maxSlots);
                preset.gameObject.SetActive(shouldBeActive);
                if (shouldBeActive)
                {
                    activeBagPreset = preset;
                }
            }

            // 3. Собираем итоговый список якорей для ячеек
            var activeAnchors = new List<Transform>();

            // Сначала добавляем локальные карманы
            for (int i = 0; i < Mathf.Min(6, _pocketAnchors.Count); i++)
            {
                // Pockets come first, so widget i maps to slot i starting with the pockets.
                activeAnchors.Add(_pocketAnchors[i]);
            }

            // Затем добавляем дополнительные ячейки из активированной сумки
            if (activeBagPreset != null)
            {
                var bagAnchors = activeBagPreset.SlotAnchors;
                // Example: maxSlots 12 needs 6 extra anchors, capped by how many the bag preset
                // has.
                int neededExtra = maxSlots - 6;
                for (int i = 0; i < Mathf.Min(neededExtra, bagAnchors.Count); i++)
                {
                    activeAnchors.Add(bagAnchors[i]);
                }
            }

            // Example: maxSlots 12 with only 10 anchors shows 10 widgets.
            int totalToShow = Mathf.Min(maxSlots, activeAnchors.Count);

            // 3. Создаем необходимое число виджетов
            while (_spawnedWidgets.Count < totalToShow)
            {
                // New widgets are created under the popup and moved to their anchors below.
                var widget = Instantiate(_slotPrefab, transform);
                _spawnedWidgets.Add(widget);
            }

            // 4. Размещаем и отображаем данные
            for (int i = 0; i < _spawnedWidgets.Count; i++)
            {
                if (i < totalToShow)
                {
                    _spawnedWidgets[i].gameObject.SetActive(true);
                    // Reparenting without keeping world position, then resetting position and
                    // scale, places the widget exactly on its anchor.
                    _spawnedWidgets[i].transform.SetParent(activeAnchors[i], false);
                    _spawnedWidgets[i].transform.localPosition = Vector3.zero;
                    _spawnedWidgets[i].transform.localScale = Vector3.one;

                    var slot = slots[i];
                    // An immediate fill, then the subscription below refreshes the widget whenever
                    // the slot's item or count changes.
                    _spawnedWidgets[i].SetData(slot, false);

                    var widget = _spawnedWidgets[i];
                    // The widget is copied to a local so each closure updates its own widget; the
                    // combination emits only after both item and count have produced a value.
                    Observable.CombineLatest(slot.Item, slot.Count, (item, cnt) => (item, cnt))
                        .Subscribe(_ => widget.SetData(slot, false))
                        .AddTo(_openDisposables);
                }
                else
                {
                    _spawnedWidgets[i].gameObject.SetActive(false);
                }
            }
        }

        private void OnDestroy()
        {
            // Releases both the per-open bindings and the input subscription.
            _openDisposables.Dispose();
            _disposables.Dispose();
        }
    }
}
