// Stand-in for UnityEngine.RectTransform (Unity engine, not rebuilt).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
    }
}
