// Stand-in for Unity's ScrollRect (UnityEngine.UI): keeps the scroll position, moves nothing.

namespace UnityEngine.UI
{
    /// <summary>A scroll view; 1 is the top of the list, 0 the bottom.</summary>
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float _verticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition
        {
            get => _verticalNormalizedPosition;
            set => _verticalNormalizedPosition = Mathf.Clamp01(value);
        }
    }
}
