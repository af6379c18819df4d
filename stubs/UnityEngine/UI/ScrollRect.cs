// Stand-in for UnityEngine.UI.ScrollRect (Unity UI, not rebuilt): the scrolled content.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}
