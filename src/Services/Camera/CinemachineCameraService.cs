/*
 * Eases a Cinemachine camera's field of view toward a zoom or normal target and shakes the
 * camera's position. SetFocus sets a reactive focus flag and picks the target FOV. Tick, which
 * Zenject calls each frame, moves the lens toward that target. SensitivityMultiplier reads the
 * same flag, so look sensitivity drops while zoomed. Config values below small thresholds fall
 * back to built-in defaults. The camera is optional; without it, only the flag and the target
 * change.
 */
using System;
using BeachChaos.Gameplay.Player;
using DG.Tweening;
using R3;
using Unity.Cinemachine;
using UnityEngine;
using Zenject;

namespace BeachChaos.Services.Camera
{
    public class CinemachineCameraService : ICameraService, ITickable, IDisposable
    {
        /// <summary>
        /// Injected as optional, so it may be null; every use of it is guarded.
        /// </summary>
        private readonly CinemachineCamera _cinemachineCamera;
        private readonly PlayerConfigSO _config;
        private readonly ReactiveProperty<bool> _isFocusing = new ReactiveProperty<bool>(false);
        private float _targetFOV;

        public ReadOnlyReactiveProperty<bool> IsFocusing => _isFocusing;

        public float SensitivityMultiplier
        {
            // While focusing this returns the config multiplier, with 0.6 used when the config is
            // missing or the value is 0.05 or less. For example, 0.4 stays 0.4, 0.03 becomes 0.6,
            // and not focusing always gives 1.
            get
            {
                if (_isFocusing.Value)
                {
                    float multiplier = _config != null ? _config.ZoomSensitivityMultiplier : 0.6f;
                    if (multiplier <= 0.05f)
                    {
                        return 0.6f;
                    }

                    return multiplier;
                }

                return 1f;
            }
        }

        public CinemachineCameraService([InjectOptional] CinemachineCamera cinemachineCamera, PlayerConfigSO config)
        {
            _cinemachineCamera = cinemachineCamera;
            _config = config;

            // A BaseFOV of 10 or less counts as unset and falls back to 60; the same fallback is
            // repeated in SetFocus.
            float baseFov = _config != null && _config.BaseFOV > 10f ? _config.BaseFOV : 60f;
            _targetFOV = baseFov;

            if (_cinemachineCamera != null)
            {
                // LensSettings is a struct, so it is copied, changed and assigned back; editing
                // the copy alone would not reach the camera. Setting it here starts the lens at
                // the target, so there is no ease-in from the scene's value.
                LensSettings lens = _cinemachineCamera.Lens;
                lens.FieldOfView = baseFov;
                _cinemachineCamera.Lens = lens;
            }
        }

        public void SetFocus(bool isFocusing)
        {
            _isFocusing.Value = isFocusing;
            // The fallbacks are read again on every call, so config edits take effect at the next
            // focus change.
            float baseFov = _config != null && _config.BaseFOV > 10f ? _config.BaseFOV : 60f;
            float zoomFov = _config != null && _config.ZoomFOV > 10f ? _config.ZoomFOV : 35f;
            _targetFOV = isFocusing ? zoomFov : baseFov;
        }

        public void Shake(float intensity = 0.1f, float duration = 0.2f)
        {
            if (_cinemachineCamera != null)
            {
                // Completes any running shake first so shakes do not stack, returning the
                // transform to where the shake started.
                _cinemachineCamera.transform.DOKill(true);
                // Vibrato 16, randomness 90 and fade-out on; snapping is off.
                _cinemachineCamera.transform.DOShakePosition(duration, intensity, 16, 90f, false, true, ShakeRandomnessMode.Full);
            }
        }

        public void Tick()
        {
            if (_cinemachineCamera == null)
            {
                return;
            }

            float currentFov = _cinemachineCamera.Lens.FieldOfView;
            // Writes stop once the lens is within 0.01 of the target. Each frame moves a fraction
            // deltaTime*speed of the remaining gap. For example, going from 60 to 35 at speed 12
            // with a deltaTime of 0.016 gives t=0.192, so the FOV becomes 55.2. Mathf.Lerp clamps
            // t at 1, so a long frame snaps straight to the target.
            if (Mathf.Abs(currentFov - _targetFOV) > 0.01f)
            {
                LensSettings lens = _cinemachineCamera.Lens;
                float lerpSpeed = _config != null && _config.ZoomLerpSpeed > 0.1f ? _config.ZoomLerpSpeed : 12f;
                lens.FieldOfView = Mathf.Lerp(currentFov, _targetFOV, Time.deltaTime * lerpSpeed);
                _cinemachineCamera.Lens = lens;
            }
        }

        public void Dispose()
        {
            _isFocusing.Dispose();
        }
    }
}
