/*
 * Contract for a reactive grounded flag, the ground normal, and a jump cooldown trigger.
 */
using R3;
using UnityEngine;

namespace BeachChaos.Gameplay.Player.Controllers
{
    public interface IGroundChecker
    {
        ReadOnlyReactiveProperty<bool> IsGrounded { get; }
        Vector3 GroundNormal { get; }
        void TriggerJumpCooldown(float duration = 0.2f);
    }
}
