// Stand-in for UnityEngine.UI.Button (Unity UI, not rebuilt): a click on an interactable button invokes onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button counts here, while Unity's Button reacts only to the left one.
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }
}
