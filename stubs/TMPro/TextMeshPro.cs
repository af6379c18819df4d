// Stand-in for TMPro.TextMeshPro (TextMesh Pro, not rebuilt): world-space text.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
