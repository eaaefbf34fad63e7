// Stand-in for Unity's EventSystem and pointer event data (UnityEngine.EventSystems): no raycasts;
// the host delivers pointer events by calling the handler interfaces itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system; current is the first one enabled that is still enabled.</summary>
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> _enabled = new List<EventSystem>();

        public static EventSystem current => _enabled.Count > 0 ? _enabled[0] : null;

        internal override void OnEngineEnable()
        {
            base.OnEngineEnable();
            _enabled.Add(this);
        }

        internal override void OnEngineDisable()
        {
            base.OnEngineDisable();
            _enabled.Remove(this);
        }
    }

    /// <summary>Data passed with a pointer event; it carries nothing the game reads.</summary>
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
