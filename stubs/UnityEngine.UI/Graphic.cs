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

        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();

        /// <summary>Adds the required RectTransform when it is missing.</summary>
        internal override void OnEngineAwake()
        {
            base.OnEngineAwake();
            _ = rectTransform;
        }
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
