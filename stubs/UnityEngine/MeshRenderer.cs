// Stand-in for UnityEngine.MeshRenderer (Unity engine, not rebuilt): a Renderer for a MeshFilter's mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
