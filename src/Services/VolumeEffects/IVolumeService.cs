/*
 * Declares one focus toggle whose duration defaults to 0.2 when omitted.
 */
using R3;
using UnityEngine;

namespace BeachChaos.Services.VolumeEffects
{
    public interface IVolumeService
    {
        void SetFocus(bool isFocusing, float duration = 0.2f);
    }
}
