// Stand-in for Unity's RectTransform (UnityEngine): a Transform with a 2D anchored position.

namespace UnityEngine
{
    /// <summary>
    /// Replaces a GameObject's plain Transform when added. The anchors are taken to sit at the
    /// parent's pivot, so anchoredPosition is the local position's x and y.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                return new Vector2(p.x, p.y);
            }
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
