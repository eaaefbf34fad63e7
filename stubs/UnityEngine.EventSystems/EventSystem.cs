// Stand-in for Unity's EventSystem and pointer event data (UnityEngine.EventSystems): no raycasts;
// the host delivers pointer events by calling the handler interfaces itself.
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system; current is the first active and enabled one.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => Engine.AllComponents<EventSystem>(false).FirstOrDefault(e => e.isActiveAndEnabled);
    }

    /// <summary>Data passed with a pointer event; it carries nothing the game reads.</summary>
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
