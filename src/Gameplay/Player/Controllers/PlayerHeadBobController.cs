/*
 * Animates the first-person camera root every frame. While the player moves on the ground it adds
 * a vertical and sideways bob and plays a footstep once per bob cycle. It also adds a roll tilt
 * built from sideways velocity and horizontal look input. Bob offsets are added to the camera
 * root's local position captured at construction, and each grounded frame reassigns that position
 * outright. Roll goes to the look controller when one is injected, so it is combined with pitch in
 * one rotation; otherwise it is written straight into the camera root's euler angles.
 */
using UnityEngine;
using Zenject;
using BeachChaos.Services.Input;
using BeachChaos.Services.Audio;

namespace BeachChaos.Gameplay.Player.Controllers
{
    /// <summary>
    /// Контроллер процедурной анимации (покачивания камеры) от первого лица.
    /// Обеспечивает синхронизованный эффект Head Bob, Strafe Tilt и Look Tilt.
    /// </summary>
    public class PlayerHeadBobController : ITickable
    {
        private readonly PlayerView _view;
        private readonly PlayerConfigSO _config;
        private readonly IInputService _inputService;
        private readonly IGroundChecker _groundChecker;
        private readonly PlayerLookController _lookController;
        private readonly IAudioService _audioService;

        private SoundData _footstepSound;

        /// <summary>
        /// Bob phase in radians. It advances by frequency times frame time and resets to zero
        /// whenever bobbing stops, so each walk restarts from the neutral point.
        /// </summary>
        private float _bobTimer;
        /// <summary>
        /// Sine from the previous frame, kept to detect an upward zero crossing, which marks one
        /// footstep per full bob cycle.
        /// </summary>
        private float _lastSin;
        private Vector3 _initialLocalPosition;
        private float _currentTilt;

        public PlayerHeadBobController(
            PlayerView view,
            PlayerConfigSO config,
            IInputService inputService,
            IGroundChecker groundChecker,
            [InjectOptional] PlayerLookController lookController = null,
            [InjectOptional] IAudioService audioService = null)
        {
            _view = view;
            _config = config;
            _inputService = inputService;
            _groundChecker = groundChecker;
            _lookController = lookController;
            _audioService = audioService;

            // Loaded once; if the asset is missing it stays null and footsteps are skipped.
            _footstepSound = Resources.Load<SoundData>("Sound/SoundData_Footstep");

            if (_view.CameraRoot != null)
            {
                // Rest pose for the bob. If CameraRoot is null it stays zero, but Tick then
                // returns early anyway.
                _initialLocalPosition = _view.CameraRoot.localPosition;
            }
        }

        public void Tick()
        {
            if (_view.CameraRoot == null) return;

            // 1. Процедурный Head Bobbing (покачивание вверх-вниз)
            var velocity = _view.Rigidbody.linearVelocity;
            // Only horizontal speed counts, so purely vertical motion such as falling does not
            // bob.
            float horizontalSpeed = new Vector2(velocity.x, velocity.z).magnitude;

            if (_groundChecker.IsGrounded.CurrentValue && horizontalSpeed > 0.2f)
            {
                // Frequency grows with speed but never drops below three quarters of BobFrequency.
                // With BobFrequency 8, a 5 m/s walk gives max(6, 7.5) = 7.5 rad/s and an 8 m/s
                // sprint gives 12.
                float targetFrequency = Mathf.Max(_config.BobFrequency * 0.75f, horizontalSpeed * 1.5f);
                _bobTimer += Time.deltaTime * targetFrequency;
                
                float currentSin = Mathf.Sin(_bobTimer);
                // The sine passes upward through zero once every 2π of phase; at 7.5 rad/s that is
                // about every 0.84 s.
                if (_lastSin < 0f && currentSin >= 0f)
                {
                    if (_footstepSound != null && _audioService != null)
                    {
                        _audioService.PlaySfx(_footstepSound, 0.4f);
                    }
                }
                _lastSin = currentSin;

                float offsetY = currentSin * _config.BobAmountY;
                // The half-rate cosine completes one sideways sway for every two vertical bobs.
                float offsetX = Mathf.Cos(_bobTimer * 0.5f) * _config.BobAmountX;

                _view.CameraRoot.localPosition = _initialLocalPosition + new Vector3(offsetX, offsetY, 0f);
            }
            else
            {
                _bobTimer = 0f;
                // With both values zeroed, the next walk's first footstep sounds only after a full
                // cycle, once the sine has gone negative and climbed back through zero.
                _lastSin = 0f;
                // Eases back to the rest pose instead of snapping; at 60 fps each frame closes
                // about a tenth of the remaining gap.
                _view.CameraRoot.localPosition = Vector3.Lerp(_view.CameraRoot.localPosition, _initialLocalPosition, Time.deltaTime * 6f);
            }

            // 2. Tilt & Sway: Наклоны камеры по крену (Roll)
            
            // 2.1. Наклон при стрейфе (боковой скорости)
            float lateralSpeed = Vector3.Dot(_view.Rigidbody.linearVelocity, _view.transform.right);
            // Lateral speed times 0.4, clamped to ±StrafeTilt degrees and flipped in sign. At the
            // default limit of 2, a sideways speed of 3 gives 1.2, and 8 gives 3.2, clamped to 2.
            float strafeRollTarget = -Mathf.Clamp(lateralSpeed * 0.4f, -_config.StrafeTilt, _config.StrafeTilt);

            // 2.2. Наклон и инерция крена от "резкого взмаха" мышью
            float lookX = _inputService.Look.CurrentValue.x;
            // Horizontal look input scaled by LookTilt and capped at twice LookTilt. With LookTilt
            // 1.5, an input of 3 gives 4.5, which is clamped to 3 and then negated.
            float lookRollTarget = -Mathf.Clamp(lookX * _config.LookTilt, -_config.LookTilt * 2f, _config.LookTilt * 2f);

            // Суммируем углы крена
            float targetTilt = strafeRollTarget + lookRollTarget;

            // Плавное сглаживание крена
            _currentTilt = Mathf.Lerp(_currentTilt, targetTilt, Time.deltaTime * _config.LookTiltSmooth);

            // Применение крена к CameraRoot (Roll подкручивается поверх Pitch)
            if (_lookController != null)
            {
                // The look controller stores the roll and rebuilds the rotation from its own
                // pitch, so the two controllers do not overwrite each other's angles.
                _lookController.SetRoll(_currentTilt);
            }
            else
            {
                var currentEulers = _view.CameraRoot.localEulerAngles;
                // Keeps the camera root's current pitch and yaw and replaces only its roll.
                _view.CameraRoot.localRotation = Quaternion.Euler(currentEulers.x, currentEulers.y, _currentTilt);
            }
        }
    }
}
