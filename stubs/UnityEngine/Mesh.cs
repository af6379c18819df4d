// Stand-in for UnityEngine.Mesh (Unity engine, not rebuilt): keeps the geometry the game builds.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
    }
}
