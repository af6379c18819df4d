// Stand-in for UnityEngine.UI.Text (Unity UI, not rebuilt): the text, kept, not drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text;
    }
}
