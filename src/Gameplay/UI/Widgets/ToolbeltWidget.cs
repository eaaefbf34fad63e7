/*
 * Builds the HUD toolbelt from the current player's tools. For each new player it drops the old
 * subscriptions and slot objects, then clones the hidden template once for each tool already
 * unlocked. It then appends an animated slot on every unlock event and highlights the slot
 * matching the active tool. Each slot's index equals its position in _spawnedSlots at creation,
 * and that index sets the hotkey number shown.
 */
using System;
using System.Collections.Generic;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Services.UI;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class ToolbeltWidget : UIHudView
    {
        [Header("Layout")]
        [SerializeField] private Transform _slotsContainer;
        [SerializeField] private ToolSlotWidget _slotTemplate;

        [Header("Tool Icons")]
        [SerializeField] private Sprite _handsIcon;
        [SerializeField] private Sprite _shovelIcon;
        [SerializeField] private Sprite _detectorIcon;

        private IPlayerRegistry _playerRegistry;
        /// <summary>
        /// Slots in creation order; the list count at creation is the index passed to Setup.
        /// </summary>
        private readonly List<ToolSlotWidget> _spawnedSlots = new List<ToolSlotWidget>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly CompositeDisposable _playerDisposables = new CompositeDisposable();

        [Inject]
        public void Construct(IPlayerRegistry playerRegistry)
        {
            _playerRegistry = playerRegistry;
        }

        private void Start()
        {
            // The template is hidden so that only its clones appear.
            if (_slotTemplate != null) _slotTemplate.gameObject.SetActive(false);

            if (_playerRegistry == null) return;

            _playerRegistry.CurrentPlayer.Subscribe(player =>
            {
                _playerDisposables.Clear();
                // Old slots are destroyed before rebuilding, so a player change does not duplicate
                // the belt.
                ClearSlots();

                if (player == null || player.Tools == null) return;

                // Populate initial unlocked tools
                foreach (var tool in player.Tools.UnlockedTools)
                {
                    // Initial slots appear without animation; for example, three unlocked tools
                    // get indices 0, 1 and 2, shown as hotkeys 1 to 3.
                    AddSlot(tool.Type, _spawnedSlots.Count, false);
                }

                // Subscribe to new tools
                player.Tools.OnToolUnlocked.Subscribe(newTool =>
                {
                    // A tool unlocked later is appended with the next index and plays the unlock
                    // animation.
                    AddSlot(newTool.Type, _spawnedSlots.Count, true);
                }).AddTo(_playerDisposables);

                // Subscribe to tool switching
                player.Tools.ActiveTool.Subscribe(activeTool =>
                {
                    // A null active tool leaves the current selection unchanged; this subscription
                    // comes after the slots are built, so its first value can already highlight
                    // one.
                    if (activeTool == null) return;
                    UpdateActiveSlot(activeTool.Type);
                }).AddTo(_playerDisposables);
            }).AddTo(_disposables);
        }

        private void AddSlot(ToolType type, int index, bool animate)
        {
            // Without a template or container no slot is made and the list count stays the same,
            // so later slots reuse that index.
            if (_slotTemplate == null || _slotsContainer == null) return;

            // The clone copies the template's inactive state, hence the explicit activation.
            ToolSlotWidget newSlot = Instantiate(_slotTemplate, _slotsContainer);
            newSlot.gameObject.SetActive(true);

            Sprite icon = GetIconForType(type);
            newSlot.Setup(type, index, icon);

            if (animate)
            {
                newSlot.PlayUnlockAnimation();
            }

            _spawnedSlots.Add(newSlot);
        }

        private void UpdateActiveSlot(ToolType activeType)
        {
            foreach (var slot in _spawnedSlots)
            {
                if (slot != null)
                {
                    // Slots matching the active type are selected and every other slot is
                    // deselected; if two slots share a type, both light up.
                    slot.SetSelected(slot.Type == activeType);
                }
            }
        }

        private Sprite GetIconForType(ToolType type)
        {
            // An unlisted type returns null, which Setup handles by hiding the icon.
            return type switch
            {
                ToolType.Hands => _handsIcon,
                ToolType.Shovel => _shovelIcon,
                ToolType.MetalDetector => _detectorIcon,
                _ => null
            };
        }

        private void ClearSlots()
        {
            foreach (var slot in _spawnedSlots)
            {
                // The template is skipped so it is never destroyed even if it were in the list.
                if (slot != null && slot != _slotTemplate)
                {
                    Destroy(slot.gameObject);
                }
            }
            _spawnedSlots.Clear();
        }

        private void OnDestroy()
        {
            _playerDisposables.Dispose();
            _disposables.Dispose();
        }
    }
}
