// Stand-in for Unity's Graphic and Image (UnityEngine.UI): colour and sprite kept, nothing drawn.

namespace UnityEngine.UI
{
    /// <summary>Base of the visible UI elements: a colour on a RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        /// <summary>AddComponent puts the required RectTransform in place first.</summary>
        public RectTransform rectTransform => (RectTransform)transform;
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }
    }
}
