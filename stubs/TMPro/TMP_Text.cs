// Stand-in for TMPro.TMP_Text (TextMesh Pro, not rebuilt): the text and colour, kept, not drawn.
namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
