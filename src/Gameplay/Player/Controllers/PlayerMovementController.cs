/*
 * Drives the player's rigidbody each physics step by overwriting its velocity. On initialize it
 * freezes rigidbody rotation, enables interpolation, and records jump presses that arrive while
 * grounded. Move builds a direction from input relative to the body, flattens it onto the ground
 * checker's normal, and scales it by walk or sprint speed times the tool's speed multiplier. It
 * then either sets an upward jump speed and starts the checker's cooldown, or keeps the current
 * vertical speed so gravity still acts.
 */
using System;
using R3;
using UnityEngine;
using Zenject;
using BeachChaos.Services.Input;
using BeachChaos.Gameplay.Tools;

namespace BeachChaos.Gameplay.Player.Controllers
{
    /// <summary>
    /// Контроллер передвижения, физики трения и скольжения по склонам.
    /// </summary>
    public class PlayerMovementController : IInitializable, IFixedTickable, IDisposable
    {
        private readonly PlayerView _view;
        private readonly PlayerConfigSO _config;
        private readonly IInputService _inputService;
        private readonly IGroundChecker _groundChecker;
        private readonly PlayerToolController _toolController;
        
        /// <summary>
        /// Set by the input subscription and consumed at the next physics step, so a press made
        /// between steps is still applied.
        /// </summary>
        private bool _jumpRequested = false;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public PlayerMovementController(
            PlayerView view,
            PlayerConfigSO config,
            IInputService inputService,
            IGroundChecker groundChecker,
            PlayerToolController toolController)
        {
            _view = view;
            _config = config;
            _inputService = inputService;
            _groundChecker = groundChecker;
            _toolController = toolController;
        }

        public void Initialize()
        {
            // Frozen rotation keeps collisions from tipping the capsule; turning is done
            // explicitly through MoveRotation by the look controller.
            _view.Rigidbody.freezeRotation = true;
            _view.Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

            // Grounded is checked at press time, so a press during the jump cooldown is dropped
            // because the checker reports false then.
            _inputService.OnJump
                .Where(_ => _groundChecker.IsGrounded.CurrentValue) // Прыгать можно только с опорной поверхности
                .Subscribe(_ => _jumpRequested = true)
                .AddTo(_disposables);
        }

        public void FixedTick()
        {
            Move();
        }

        private void Move()
        {
            var moveInput = _inputService.Move.CurrentValue;

            var transform = _view.transform;
            // Проецируем вектор передвижения на наклонную поверхность `_groundNormal` (для правильной ходьбы по склонам без отскоков вверх)
            Vector3 moveDirection = Vector3.ProjectOnPlane(
                transform.forward * moveInput.y + transform.right * moveInput.x, 
                _groundChecker.GroundNormal
            ).normalized;

            float speed = (_inputService.IsSprinting.CurrentValue ? _config.SprintSpeed : _config.WalkSpeed) * _toolController.CurrentSpeedMultiplier;
            // The direction is normalized, so input magnitude sets the share of full speed; half
            // deflection at walk speed 5 with multiplier 1 gives 2.5. Zero input projects and
            // normalizes to zero, which stops horizontal motion at once.
            var targetVelocity = moveDirection * (speed * moveInput.magnitude);

            if (_jumpRequested)
            {
                _jumpRequested = false;
                _groundChecker.TriggerJumpCooldown(0.2f); // Кулдаун для предотвращения мгновенного приземления
                // Replaces any falling speed with JumpForce, 6 by default.
                targetVelocity.y = _config.JumpForce; 
            }
            else
            {
                targetVelocity.y = _view.Rigidbody.linearVelocity.y; // Сохраняем гравитацию падения
            }

            // Assigning velocity every step discards horizontal momentum gained from collisions.
            _view.Rigidbody.linearVelocity = targetVelocity;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
