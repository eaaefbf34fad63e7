/*
 * Tracks every tool by type, the tools unlocked so far and the one in hand. Initialize connects
 * quick-slot, scroll and action inputs, forwarding the primary and secondary actions to the active
 * tool. It then unlocks and equips Hands. Switching tools unequips the old tool before equipping
 * the new one, and OnToolUnlocked reports each new unlock once.
 */
using System;
using System.Collections.Generic;
using BeachChaos.Services.Input;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Tools
{
    public class PlayerToolController : IInitializable, IDisposable
    {
        private readonly IInputService _inputService;
        /// <summary>
        /// Every tool passed in, keyed by Type; a later tool with the same Type replaces an earlier
        /// one.
        /// </summary>
        private readonly Dictionary<ToolType, ITool> _registeredTools = new();
        /// <summary>
        /// Kept in unlock order, which is also the quick-slot and scroll-cycle order.
        /// </summary>
        private readonly List<ITool> _unlockedTools = new();
        
        /// <summary>
        /// Null until Initialize equips Hands, and stays null if Hands is not registered.
        /// </summary>
        private readonly ReactiveProperty<ITool> _activeTool = new();
        private readonly Subject<ITool> _toolUnlockedSubject = new();
        
        private readonly CompositeDisposable _disposables = new();

        public ReadOnlyReactiveProperty<ITool> ActiveTool => _activeTool;
        public IReadOnlyList<ITool> UnlockedTools => _unlockedTools;
        public Observable<ITool> OnToolUnlocked => _toolUnlockedSubject;

        /// <summary>
        /// A multiplier of 1 applies when nothing is in hand.
        /// </summary>
        public float CurrentSpeedMultiplier => _activeTool.Value?.MoveSpeedMultiplier ?? 1f;

        public PlayerToolController(IInputService inputService, List<ITool> allTools)
        {
            _inputService = inputService;
            
            foreach (var tool in allTools)
            {
                _registeredTools[tool.Type] = tool;
            }
        }

        public void Initialize()
        {
            _inputService.OnQuickSlotSelect
                .Subscribe(slotIndex => SelectSlot(slotIndex))
                .AddTo(_disposables);

            // Scroll deltas within ±0.01 are ignored. A positive delta moves to the next tool and
            // a negative one to the previous.
            _inputService.OnScrollWheel
                .Where(delta => Mathf.Abs(delta) > 0.01f)
                .Subscribe(delta => CycleTool(delta > 0 ? 1 : -1))
                .AddTo(_disposables);

            _inputService.OnPrimaryActionDown
                .Subscribe(_ => _activeTool.Value?.PrimaryDown())
                .AddTo(_disposables);

            _inputService.OnPrimaryActionUp
                .Subscribe(_ => _activeTool.Value?.PrimaryUp())
                .AddTo(_disposables);

            _inputService.OnSecondaryActionDown
                .Subscribe(_ => _activeTool.Value?.SecondaryDown())
                .AddTo(_disposables);

            _inputService.OnSecondaryActionUp
                .Subscribe(_ => _activeTool.Value?.SecondaryUp())
                .AddTo(_disposables);

            // Разблокируем руки по умолчанию
            UnlockTool(ToolType.Hands);
            // Must come after UnlockTool, because SelectTool only searches unlocked tools.
            SelectTool(ToolType.Hands);
        }

        public ITool GetTool(ToolType type)
        {
            // Returns null for a type that was never registered.
            return _registeredTools.TryGetValue(type, out var tool) ? tool : null;
        }

        public void UnlockTool(ToolType type)
        {
            // Repeat unlocks are ignored, so OnToolUnlocked fires at most once per type.
            if (IsToolUnlocked(type))
                return;

            // Unlocking a type with no registered tool does nothing.
            if (_registeredTools.TryGetValue(type, out var tool))
            {
                _unlockedTools.Add(tool);
                _toolUnlockedSubject.OnNext(tool);
                Debug.Log($"[PlayerToolController] Разблокирован инструмент: {type}");
            }
        }

        public bool IsToolUnlocked(ToolType type)
        {
            return _unlockedTools.Exists(t => t.Type == type);
        }

        public void SelectSlot(int slotIndex)
        {
            // Out-of-range slots, including slots beyond the unlocked count, are ignored.
            if (slotIndex >= 0 && slotIndex < _unlockedTools.Count)
            {
                EquipTool(_unlockedTools[slotIndex]);
            }
        }

        public void SelectTool(ToolType type)
        {
            var tool = _unlockedTools.Find(t => t.Type == type);
            if (tool != null)
            {
                EquipTool(tool);
            }
        }

        private void EquipTool(ITool tool)
        {
            // Selecting the tool already in hand does nothing, so Equip is not called twice.
            if (_activeTool.Value == tool) return;

            // The old tool is unequipped first, so it can reset its own state before the new one
            // takes over.
            _activeTool.Value?.Unequip();
            _activeTool.Value = tool;
            tool.Equip();
            
            Debug.Log($"[PlayerToolController] В руках: {tool.Type}");
        }

        private void CycleTool(int direction)
        {
            // With one tool or none, cycling is a no-op.
            if (_unlockedTools.Count <= 1) return;

            int currentIndex = _unlockedTools.IndexOf(_activeTool.Value);
            // Starts from slot 0 when the active tool is not in the list, such as while it is
            // still null.
            if (currentIndex < 0) currentIndex = 0;

            // The wrap handles C#'s negative remainder. Example: count 3, index 0, direction −1
            // gives −1, plus 3 is 2; index 2, direction +1 gives 0.
            int nextIndex = (currentIndex + direction) % _unlockedTools.Count;
            if (nextIndex < 0) nextIndex += _unlockedTools.Count;

            EquipTool(_unlockedTools[nextIndex]);
        }

        public void Dispose()
        {
            _disposables.Dispose();
            _activeTool.Dispose();
            _toolUnlockedSubject.Dispose();
        }
    }
}
