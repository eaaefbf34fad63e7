// Stand-in for Unity's pointer handler interfaces (UnityEngine.EventSystems).

namespace UnityEngine.EventSystems
{
    /// <summary>Marks a component that receives events.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>The pointer entered the object.</summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>The pointer left the object.</summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>A pointer button went down over the object.</summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>A pointer button went up after going down over the object.</summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>A pointer went down and up over the object.</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
