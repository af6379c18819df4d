// Stand-in for UnityEngine.UI.Graphic (Unity UI, not rebuilt): a UI element's colour, kept, not drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
