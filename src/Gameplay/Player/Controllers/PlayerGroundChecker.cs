/*
 * Tracks, once per physics step, whether the player stands on the ground layers and what the slope
 * normal beneath them is. FixedTick overlaps a sphere at the ground-check transform, or at the
 * player's own position when none is assigned, and publishes the result through a reactive flag.
 * When grounded, it also casts a short ray down to read the surface normal. TriggerJumpCooldown
 * suppresses detection for a while, so the sphere, which still touches the floor right after
 * takeoff, does not report grounded again. During that window the flag stays false and the normal
 * stays straight up.
 */
using System;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Player.Controllers
{
    /// <summary>
    /// Специализированный контроллер детектора земли.
    /// Инкапсулирует физику расчета земли (Clean Architecture SRP).
    /// </summary>
    public class PlayerGroundChecker : IGroundChecker, IFixedTickable, IDisposable
    {
        private readonly PlayerView _view;
        private readonly PlayerConfigSO _config;
        
        private readonly ReactiveProperty<bool> _isGrounded = new ReactiveProperty<bool>(false);
        private Vector3 _groundNormal = Vector3.up;
        /// <summary>
        /// Seconds left of the post-jump suppression, reduced only in FixedTick by the fixed step;
        /// for example, 0.2 s at a 0.02 s step lasts about ten steps.
        /// </summary>
        private float _cooldownTimer;

        public ReadOnlyReactiveProperty<bool> IsGrounded => _isGrounded;
        public Vector3 GroundNormal => _groundNormal;

        public PlayerGroundChecker(PlayerView view, PlayerConfigSO config)
        {
            _view = view;
            _config = config;
        }

        /// <summary>
        /// Принудительно вызывает кулдаун, чтобы сразу после прыжка детектор не зацепился за пол.
        /// </summary>
        public void TriggerJumpCooldown(float duration = 0.2f)
        {
            _cooldownTimer = duration;
            _isGrounded.Value = false;
            _groundNormal = Vector3.up;
        }

        public void FixedTick()
        {
            if (_cooldownTimer > 0f)
            {
                _cooldownTimer -= Time.fixedDeltaTime;
                _isGrounded.Value = false;
                _groundNormal = Vector3.up;
                return;
            }

            var checkPos = _view.GroundCheck != null ? _view.GroundCheck.position : _view.transform.position;
            
            bool hit = Physics.CheckSphere(checkPos, _config.GroundCheckRadius, _config.GroundLayers, QueryTriggerInteraction.Ignore);
            _isGrounded.Value = hit;

            // Если есть опорная поверхность, вычисляем нормаль земли под ногами через raycast вниз
            if (hit && Physics.Raycast(checkPos + Vector3.up * 0.2f, Vector3.down, out RaycastHit groundHit, 0.6f, _config.GroundLayers, QueryTriggerInteraction.Ignore))
            {
                _groundNormal = groundHit.normal;
            }
            else
            {
                // Falls back to flat up when airborne or when the ray misses. The ray starts 0.2
                // above the check point and reaches 0.6, so it ends 0.4 below the point. With an
                // up normal, movement projects onto a horizontal plane.
                _groundNormal = Vector3.up;
            }
        }

        public void Dispose()
        {
            _isGrounded.Dispose();
        }
    }
}
