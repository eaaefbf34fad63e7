/*
 * Turns each whistle input into a sound, a camera shake and a whistle reaction from every visitor
 * within 15 units of the player. The constructor subscribes to the input stream, so the controller
 * responds as soon as it is created, and Dispose ends that subscription. One list is reused across
 * whistles to collect the visitors the registry finds.
 */
using System.Collections.Generic;
using System;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Services.Input;
using BeachChaos.Services.Audio;
using R3;
using UnityEngine;
using Zenject;
using BeachChaos.Services.Camera;

namespace BeachChaos.Gameplay.Player.Controllers
{
    /// <summary>
    /// Контроллер свистка игрока.
    /// Источник: GDD §7.4, §9.4.
    /// </summary>
    public class PlayerWhistleController : IDisposable
    {
        private readonly PlayerView _playerView;
        private readonly IVisitorRegistry _visitorRegistry;
        private readonly IAudioService _audioService;
        private readonly IInputService _inputService;
        /// <summary>
        /// Optional. With no sound bound, the whistle is silent but visitors still react.
        /// </summary>
        private readonly SoundData? _whistleSound;
        private readonly ICameraService _cameraService;

        // Радиус действия свистка (GDD §7.4)
        private const float WhistleRadius = 15f;

        private readonly CompositeDisposable _disposables = new();
        private readonly List<VisitorBrain> _visitorsBuffer = new();

        public PlayerWhistleController(
            PlayerView playerView,
            IVisitorRegistry visitorRegistry,
            IAudioService audioService,
            IInputService inputService,
            [InjectOptional(Id = "WhistleSound")] SoundData? whistleSound = null,
            [InjectOptional] ICameraService? cameraService = null)
        {
            _playerView = playerView;
            _visitorRegistry = visitorRegistry;
            _audioService = audioService;
            _inputService = inputService;
            _whistleSound = whistleSound;
            _cameraService = cameraService!;

            // Подписка на ввод свистка через R3
            _inputService.OnWhistle
                .Subscribe(_ => BlowWhistle())
                .AddTo(_disposables);
        }

        private void BlowWhistle()
        {
            if (_playerView == null) return;

            // 1. Звук свистка
            if (_audioService != null && _whistleSound != null)
            {
                _audioService.PlaySfx(_whistleSound);
            }

            // With no camera service bound, the shake is skipped.
            _cameraService?.Shake(0.06f, 0.16f);

            // 2. Находим посетителей в радиусе 15м
            Vector3 playerPos = _playerView.transform.position;
            // The position is read once, so the radius search and every visitor's reaction use the
            // same point even if the player moves during the loop.
            _visitorRegistry.GetVisitorsInRadius(playerPos, WhistleRadius, _visitorsBuffer);

            // 3. Реакция: прекратить уборку, развернуться, идти к игроку
            for (int i = 0; i < _visitorsBuffer.Count; i++)
            {
                VisitorBrain visitor = _visitorsBuffer[i];
                // Null entries in the buffer are skipped.
                if (visitor != null)
                {
                    visitor.ReactToWhistle(playerPos);
                }
            }
        }

        public void Dispose()
        {
            // Ends the OnWhistle subscription, after which whistle input no longer reaches
            // BlowWhistle.
            _disposables.Dispose();
        }
    }
}
