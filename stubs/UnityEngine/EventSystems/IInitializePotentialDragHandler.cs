// Stand-in for UnityEngine.EventSystems.IInitializePotentialDragHandler (Unity UI, not rebuilt).
namespace UnityEngine.EventSystems
{
    public interface IInitializePotentialDragHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }
}
