/*
 * Contract for camera focus state, a sensitivity multiplier and short shakes.
 */
using UnityEngine;
using R3;

namespace BeachChaos.Services.Camera
{
    public interface ICameraService
    {
        ReadOnlyReactiveProperty<bool> IsFocusing { get; }
        float SensitivityMultiplier { get; }

        void SetFocus(bool isFocusing);
        
        void Shake(float intensity = 0.1f, float duration = 0.2f);
    }
}
