// Stand-in for Unity's Canvas and CanvasGroup (UnityEngine): state only, nothing is drawn.

namespace UnityEngine
{
    /// <summary>Marks the root of a UI tree.</summary>
    public sealed class Canvas : Behaviour
    {
    }

    /// <summary>
    /// Fade and input switches for a UI subtree; a group that is not interactable makes every
    /// Selectable under it not interactable.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public bool blocksRaycasts
        {
            get => _blocksRaycasts;
            set => _blocksRaycasts = value;
        }
    }
}
