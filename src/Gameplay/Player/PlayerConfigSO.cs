/*
 * Stores the player's tunable values as an editor asset, read by the ground, look, head-bob,
 * movement and interaction controllers. Speeds are in units per second, and angles are in degrees.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Player
{
    [CreateAssetMenu(fileName = "PlayerConfig", menuName = "BeachChaos/Player/PlayerConfig")]
    public class PlayerConfigSO : ScriptableObject
    {
        public LayerMask GroundLayers;
        [Header("Movement")]
        public float WalkSpeed = 5.0f;
        public float SprintSpeed = 8.0f;
        public float JumpForce = 6.0f;
        /// <summary>
        /// Radius of the sphere overlapped at the ground-check point.
        /// </summary>
        public float GroundCheckRadius = 0.3f;

        [Header("Look & Camera")]
        public float SensitivityX = 1.5f;
        public float SensitivityY = 1.5f;
        /// <summary>
        /// Pitch limits on the camera's x rotation; negative values look up.
        /// </summary>
        public float MinPitch = -85f;
        public float MaxPitch = 85f;
        public bool InvertY = false;

        [Header("Head Bobbing")]
        public float BobFrequency = 8f;
        public float BobAmountY = 0.035f;
        public float BobAmountX = 0.018f;
        /// <summary>
        /// Largest strafe roll in degrees.
        /// </summary>
        public float StrafeTilt = 2.0f;

        [Header("Camera Look Tilt & Sway")]
        public float LookTilt = 1.5f;
        public float LookTiltSmooth = 8f;

        [Header("Interaction")]
        public float MaxInteractionDistance = 3.0f;
        /// <summary>
        /// Radius of the sphere cast forward from the camera to find interactables.
        /// </summary>
        public float InteractionSphereRadius = 0.4f;
        public LayerMask InteractableLayers;
        
        [Header("Focus / Zoom")]
        public float BaseFOV = 60.0f;
        public float ZoomFOV = 35.0f;
        public float ZoomLerpSpeed = 12.0f;
        public float ZoomSensitivityMultiplier = 0.5f;
    }
}
