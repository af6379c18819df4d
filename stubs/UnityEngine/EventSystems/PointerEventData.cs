// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity UI, not rebuilt): a touch or drag that the
// driver hands to the handler under the pointer.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Camera enterEventCamera { get; set; }
    }
}
