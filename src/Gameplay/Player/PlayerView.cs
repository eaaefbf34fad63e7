/*
 * Unity component exposing the player's rigidbody, capsule, camera root, ground-check point and
 * hand socket to plain controllers. Reset fills the rigidbody and capsule from the same object
 * when the component is added or reset in the editor. The transforms are assigned by hand; the
 * controllers skip or fall back when the camera root or ground check is empty.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Player
{
    [RequireComponent(typeof(Rigidbody), typeof(CapsuleCollider))]
    public class PlayerView : MonoBehaviour
    {
        [SerializeField] private Rigidbody _rigidbody;
        [SerializeField] private CapsuleCollider _capsuleCollider;
        [SerializeField] private Transform _cameraRoot;
        [SerializeField] private Transform _groundCheck;
        [SerializeField] private Transform _handSocket;
        
        public Rigidbody Rigidbody => _rigidbody;
        public CapsuleCollider CapsuleCollider => _capsuleCollider;
        public Transform CameraRoot => _cameraRoot;
        public Transform GroundCheck => _groundCheck;
        public Transform HandSocket => _handSocket;

        private void Reset()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _capsuleCollider = GetComponent<CapsuleCollider>();
        }

        private void OnDrawGizmosSelected()
        {
            var checkPos = _groundCheck != null ? _groundCheck.position : transform.position;
            Gizmos.color = Color.green;
            // Draws a fixed 0.3 radius, equal to the default GroundCheckRadius but not read from
            // the config.
            Gizmos.DrawWireSphere(checkPos, 0.3f);
        }
    }
}
