/*
 * Contract for objects reporting a position, metal signal type, depth tier and whether they are
 * detectable.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Detection
{
    public interface IDetectable
    {
        Vector3 Position { get; }
        MetalSignalType SignalType { get; }
        int DepthTier { get; }
        bool IsDetectable { get; }
    }
}
