// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro, not rebuilt): UI text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
