/*
 * Displays the current player's inventory as "occupied / max", punches the text on every update,
 * and plays a pickup sound when the occupied count grows. Each new player clears the previous
 * player's combined subscription, resets _lastOccupied, and then merges the two count streams into
 * one. Comparing against _lastOccupied makes the sound fire only on increases and never on the
 * first value received.
 */
using System;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Services.Audio;
using BeachChaos.Services.UI;
using DG.Tweening;
using R3;
using UnityEngine;
using TMPro;
using Zenject;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class InventoryCounterWidget : UIHudView
    {
        [SerializeField] private TextMeshProUGUI _counterText;
        [SerializeField] private SoundData _itemCollectedSound;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly CompositeDisposable _playerDisposables = new CompositeDisposable();

        private IPlayerRegistry _playerRegistry;
        private IAudioService _audioService;

        /// <summary>
        /// -1 means no value has been seen yet for the current player, so the first emission only
        /// records the count.
        /// </summary>
        private int _lastOccupied = -1;

        [Inject]
        public void Construct(IPlayerRegistry playerRegistry, [InjectOptional] IAudioService audioService)
        {
            _playerRegistry = playerRegistry;
            _audioService = audioService;
        }

        private void Start()
        {
            if (_playerRegistry == null)
            {
                return;
            }

            _playerRegistry.CurrentPlayer.Subscribe(player =>
            {
                _playerDisposables.Clear();
                // Reset so the new player's first count is not compared with the old inventory,
                // which could play a sound.
                _lastOccupied = -1;

                if (player == null || player.Inventory == null) return;

                // CombineLatest emits once both streams have produced a value, and again whenever
                // either one changes.
                Observable.CombineLatest(
                    player.Inventory.OccupiedSlotsCount,
                    player.Inventory.MaxSlots,
                    (occupied, max) => (occupied, max)
                ).Subscribe(state =>
                {
                    if (_counterText != null)
                    {
                        _counterText.text = $"{state.occupied} / {state.max}";
                        _counterText.transform.DOKill();
                        // Resetting the scale after DOKill keeps a punch that was cut short from
                        // leaving the text enlarged before the next punch starts.
                        _counterText.transform.localScale = Vector3.one;
                        _counterText.transform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10, 1f);
                    }

                    // Example: going from 2 to 3 plays the sound, while 3 to 2, or 3 staying 3
                    // when only the maximum changes, does not.
                    if (_lastOccupied >= 0 && state.occupied > _lastOccupied)
                    {
                        if (_audioService != null && _itemCollectedSound != null)
                        {
                            _audioService.PlaySfx(_itemCollectedSound, 1.0f);
                        }
                    }
                    _lastOccupied = state.occupied;
                }).AddTo(_playerDisposables);
            }).AddTo(_disposables);
        }

        private void OnDestroy()
        {
            _playerDisposables.Dispose();
            _disposables.Dispose();
        }
    }
}
