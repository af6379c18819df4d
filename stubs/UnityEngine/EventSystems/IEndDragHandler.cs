// Stand-in for UnityEngine.EventSystems.IEndDragHandler (Unity UI, not rebuilt).
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
