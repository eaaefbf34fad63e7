// Stand-in for Cinemachine 3's CinemachineCamera and LensSettings (Unity.Cinemachine): the lens
// values are kept, nothing is rendered.
using System;
using UnityEngine;

namespace Unity.Cinemachine
{
    /// <summary>The lens of a Cinemachine camera.</summary>
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
    }

    /// <summary>A virtual camera whose lens the game reads and writes.</summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public LensSettings Lens = new LensSettings { FieldOfView = 40f };
    }
}
