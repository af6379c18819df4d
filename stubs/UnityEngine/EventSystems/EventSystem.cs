// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI, not rebuilt): the event system that pointer events
// belong to.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }
}
