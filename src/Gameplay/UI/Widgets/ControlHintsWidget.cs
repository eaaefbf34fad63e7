/*
 * Shows two lines of key hints: a fixed line of general controls and a line that follows the
 * current player's active tool. Start fills the fixed line, then subscribes to the player
 * registry; each published player gets an ActiveTool subscription, and a metal detector tool adds
 * subscriptions to its mode and filter streams so its hint updates as they change. Subscriptions
 * live in three nested groups, registry, player and tool, each cleared when the level above it
 * changes and all disposed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using Zenject;
using R3;
using BeachChaos.Services.UI;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class ControlHintsWidget : UIHudView
    {
        [Header("UI Texts")]
        [SerializeField] private TextMeshProUGUI _toolHintsText;
        [SerializeField] private TextMeshProUGUI _commonHintsText;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Holds only the metal detector's mode and filter subscriptions for the tool now active.
        /// </summary>
        private readonly CompositeDisposable _toolDisposables = new CompositeDisposable();
        /// <summary>
        /// Holds the current player's ActiveTool subscription, dropped when another player is
        /// published.
        /// </summary>
        private readonly CompositeDisposable _playerDisposables = new CompositeDisposable();
        private IPlayerRegistry _playerRegistry;

        [Inject]
        public void Construct(IPlayerRegistry playerRegistry)
        {
            _playerRegistry = playerRegistry;
        }

        private void Start()
        {
            SetupCommonHints();

            // Without a registry the general hints still show, and the tool line keeps whatever
            // text the scene gave it.
            if (_playerRegistry == null)
            {
                return;
            }

            // The registry subscription lives until OnDestroy in _disposables; each player's
            // ActiveTool subscription lives only while that player is current.
            _playerRegistry.CurrentPlayer.Subscribe(player =>
            {
                // Clears the previous player's tool and detector subscriptions before the new
                // player is handled.
                _playerDisposables.Clear();
                _toolDisposables.Clear();

                // A null player or one without tools empties the tool line rather than leaving the
                // previous player's hints.
                if (player == null || player.Tools == null)
                {
                    UpdateToolHints(null);
                    return;
                }

                player.Tools.ActiveTool.Subscribe(tool =>
                {
                    // Emptied on every tool change so a detector that is no longer active stops
                    // driving the hint text.
                    _toolDisposables.Clear();
                    UpdateToolHints(tool);

                    if (tool is MetalDetectorTool metalDetector)
                    {
                        // Each change rebuilds the whole line from the tool's current properties;
                        // the value the stream pushes is ignored.
                        metalDetector.ModeReactive.Subscribe(_ => UpdateToolHints(tool)).AddTo(_toolDisposables);
                        metalDetector.ValuableFilterReactive.Subscribe(_ => UpdateToolHints(tool)).AddTo(_toolDisposables);
                    }
                }).AddTo(_playerDisposables);
            }).AddTo(_disposables);
        }

        private void SetupCommonHints()
        {
            if (_commonHintsText != null)
            {
                _commonHintsText.text = "<color=#FFCC00>[WASD]</color> Передвижение  " +
                                        "<color=#FFCC00>[Shift]</color> Бег  " +
                                        "<color=#FFCC00>[Пробел]</color> Прыжок  " +
                                        "<color=#FFCC00>[E]</color> Действие  " +
                                        "<color=#FFCC00>[I]</color> Инвентарь  " +
                                        "<color=#FFCC00>[F]</color> Свисток  " +
                                        "<color=#FFCC00>[1-3]</color> Инструмент  " +
                                        "<color=#FFCC00>[Esc]</color> Меню";
            }
        }

        /// <summary>
        /// Picks the hint text by tool type; a null tool or a type with no case gives an empty
        /// line.
        /// </summary>
        private void UpdateToolHints(ITool activeTool)
        {
            if (_toolHintsText == null)
            {
                return;
            }

            if (activeTool == null)
            {
                _toolHintsText.text = string.Empty;
                return;
            }

            switch (activeTool.Type)
            {
                case ToolType.Hands:
                    _toolHintsText.text = "<color=#66CCFF>[ЛКМ]</color> Взять / Подобрать     " +
                                          "<color=#66CCFF>[ПКМ]</color> Осмотр (Зум)";
                    break;
                case ToolType.Shovel:
                    _toolHintsText.text = "<color=#66CCFF>[ЛКМ]</color> Копать песок     " +
                                          "<color=#66CCFF>[ПКМ]</color> Зондировать (Простучать)";
                    break;
                case ToolType.MetalDetector:
                    // A MetalDetector-typed tool that is not a MetalDetectorTool instance gets
                    // only the base scan hint.
                    if (activeTool is MetalDetectorTool detector)
                    {
                        // Only DetectorMode.Silent picks the first label; every other mode gets
                        // the second.
                        string modeStr = detector.CurrentMode == DetectorMode.Silent ? "Тихий" : "Громкий";
                        string filterStr = detector.ValuableFilterEnabled ? "<color=#00FF66>Ценности</color>" : "Все";

                        string extraHints = string.Empty;
                        // Each extra hint appears only once its feature is unlocked, so a detector
                        // with both locked shows just the scan hint, and with both unlocked shows
                        // scan, sound and filter in that order.
                        if (detector.SilentModeUnlocked)
                        {
                            extraHints += $"   <color=#66CCFF>[Tab]</color> Звук: {modeStr}";
                        }
                        if (detector.ValuableFilterUnlocked)
                        {
                            extraHints += $"   <color=#66CCFF>[R]</color> Фильтр: {filterStr}";
                        }

                        _toolHintsText.text = "<color=#66CCFF>[ЛКМ]</color> Сканировать песок" + extraHints;
                    }
                    else
                    {
                        _toolHintsText.text = "<color=#66CCFF>[ЛКМ]</color> Сканировать песок";
                    }
                    break;
                default:
                    _toolHintsText.text = string.Empty;
                    break;
            }
        }

        private void OnDestroy()
        {
            // Disposes all three groups, so no callback can write to the text after the widget is
            // gone.
            _toolDisposables.Dispose();
            _playerDisposables.Dispose();
            _disposables.Dispose();
        }
    }
}
