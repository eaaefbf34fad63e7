/*
 * Shows a fading HUD prompt for whatever the current player's interaction component is targeting.
 * Start follows the registry's current player, and for each player it subscribes to that player's
 * target stream. That inner subscription lives in its own disposable group, so a player change
 * drops the old target stream. Target changes, and every frame while a target exists, go through
 * RefreshPrompt, which copies the prompt text and passes availability to SetPromptVisible.
 * SetPromptVisible starts a fade only when the requested visibility actually changes.
 */
using System;
using BeachChaos.Gameplay.Interaction;
using BeachChaos.Gameplay.Player;
using BeachChaos.Services.Audio;
using BeachChaos.Services.UI;
using DG.Tweening;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class InteractionPromptWidget : UIHudView
    {
        [SerializeField] private TextMeshProUGUI _promptText;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly CompositeDisposable _playerDisposables = new CompositeDisposable();
        private IPlayerRegistry _playerRegistry;
        private IInteractable _currentTarget;
        /// <summary>
        /// Records the last requested visibility, not the current alpha, so it can already be true
        /// while a fade-in is still running.
        /// </summary>
        private bool _isShown;

        [Inject]
        public void Construct(IPlayerRegistry playerRegistry)
        {
            _playerRegistry = playerRegistry;
        }

        protected override void Awake()
        {
            base.Awake();
            // Starts fully transparent, which matches _isShown starting false, so the first
            // available target triggers a fade-in.
            if (_canvasGroup != null) _canvasGroup.alpha = 0f;
        }

        private void Start()
        {
            if (_playerRegistry == null) return;

            _playerRegistry.CurrentPlayer.Subscribe(player =>
            {
                // Clear disposes the previous player's target subscription but keeps the group
                // usable for the new one.
                _playerDisposables.Clear();
                if (player == null || player.Interaction == null)
                {
                    HidePrompt();
                    return;
                }

                player.Interaction.CurrentTarget.Subscribe(OnTargetChanged).AddTo(_playerDisposables);
            }).AddTo(_disposables);
        }

        private void OnTargetChanged(IInteractable target)
        {
            _currentTarget = target;
            RefreshPrompt();
        }

        private void Update()
        {
            // Polled every frame because availability and prompt text can change while the target
            // itself stays the same.
            if (_currentTarget != null) RefreshPrompt();
        }

        private void RefreshPrompt()
        {
            bool available = _currentTarget != null && _currentTarget.IsPromptAvailable;
            if (available && _promptText != null)
            {
                _promptText.text = _currentTarget.PromptText;
            }

            SetPromptVisible(available);
        }

        private void HidePrompt()
        {
            _currentTarget = null;
            SetPromptVisible(false);
        }

        private void SetPromptVisible(bool visible)
        {
            if (_isShown == visible) return;
            _isShown = visible;

            if (_canvasGroup == null) return;

            // Stops a running fade so a quick show then hide cannot let the older tween finish
            // after the newer one; fade-in takes 0.15s and fade-out 0.1s.
            _canvasGroup.DOKill();
            _canvasGroup.DOFade(visible ? 1f : 0f, visible ? 0.15f : 0.1f);
        }

        private void OnDestroy()
        {
            _playerDisposables.Dispose();
            _disposables.Dispose();
        }
    }
}
