/*
 * Turns look input into camera pitch and body yaw. Tick runs only while the cursor is locked; it
 * clamps pitch and applies it, together with the current roll, to the camera root right away. Yaw
 * is only added to an accumulator during Tick. FixedTick later turns the rigidbody by the whole
 * accumulated yaw in one MoveRotation and clears it, so the body's turn happens inside the physics
 * step. SetRoll lets another controller supply roll, which is reapplied together with pitch.
 */
using UnityEngine;
using Zenject;
using BeachChaos.Services.Input;
using BeachChaos.Services.Camera;

namespace BeachChaos.Gameplay.Player.Controllers
{
    /// <summary>
    /// Контроллер взгляда (обзора), вращающий камеру (Pitch) и корпус игрока (Yaw).
    /// Поддерживает Roll, добавленный внешними анимационными контроллерами (HeadBob).
    /// </summary>
    public class PlayerLookController : ITickable, IFixedTickable
    {
        private readonly PlayerView _view;
        private readonly PlayerConfigSO _config;
        private readonly IInputService _inputService;
        private readonly ICameraService _cameraService;

        private float _currentPitch = 0.0f;
        private float _currentRoll = 0.0f;
        /// <summary>
        /// Yaw degrees gathered over all frames since the last physics step, so input from several
        /// frames between steps is summed rather than lost.
        /// </summary>
        private float _accumulatedYaw = 0.0f;

        /// <summary>
        /// Текущий угол вертикального наклона камеры (Pitch).
        /// </summary>
        public float CurrentPitch => _currentPitch;

        public PlayerLookController(PlayerView view, PlayerConfigSO config, IInputService inputService, ICameraService cameraService)
        {
            _view = view;
            _config = config;
            _inputService = inputService;
            _cameraService = cameraService;
        }

        public void SetRoll(float roll)
        {
            _currentRoll = roll;
            ApplyCameraRotation();
        }

        public void Tick()
        {
            if (Cursor.lockState != CursorLockMode.Locked)
                return;

            var lookInput = _inputService.Look.CurrentValue;
            // Near-zero input returns before any rotation is written, leaving pitch and roll as
            // they are.
            if (lookInput.sqrMagnitude < 0.0001f) return;

            float zoomMultiplier = _cameraService != null ? _cameraService.SensitivityMultiplier : 1.0f;
            // A multiplier at or below 0.01 is replaced by 1, so a zero from the camera service
            // cannot freeze the view.
            if (zoomMultiplier <= 0.01f) zoomMultiplier = 1.0f;

            float dYaw = lookInput.x * _config.SensitivityX * zoomMultiplier;
            _accumulatedYaw += dYaw;

            float dPitch = lookInput.y * _config.SensitivityY * zoomMultiplier;
            if (_config.InvertY) dPitch = -dPitch;

            // Subtracting means positive vertical input lowers pitch, which in Unity tilts the
            // view up. For example, input y 2 at sensitivity 1.5 and zoom 0.5 gives dPitch 1.5,
            // moving pitch from 0 to -1.5; the clamp then keeps it within MinPitch..MaxPitch.
            _currentPitch -= dPitch;
            _currentPitch = Mathf.Clamp(_currentPitch, _config.MinPitch, _config.MaxPitch);

            ApplyCameraRotation();
        }

        private void ApplyCameraRotation()
        {
            if (_view.CameraRoot != null)
            {
                // Yaw stays zero here because the body carries it; the camera root only pitches
                // and rolls relative to the body.
                _view.CameraRoot.localRotation = Quaternion.Euler(_currentPitch, 0f, _currentRoll);
            }
        }

        public void FixedTick()
        {
            if (Mathf.Abs(_accumulatedYaw) > 0.0001f)
            {
                var yawQuat = Quaternion.Euler(0f, _accumulatedYaw, 0f);
                _view.Rigidbody.MoveRotation(_view.Rigidbody.rotation * yawQuat);
                _accumulatedYaw = 0f;
            }
        }
    }
}
