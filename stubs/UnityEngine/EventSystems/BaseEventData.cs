// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity UI, not rebuilt).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>
        /// Drops the event system, which Unity's constructor keeps.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
