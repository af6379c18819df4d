// Stand-in for UnityEngine.MeshFilter (Unity engine, not rebuilt): holds the mesh of its object.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
