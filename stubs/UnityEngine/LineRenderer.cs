// Stand-in for UnityEngine.LineRenderer (Unity engine, not rebuilt): keeps the line's points.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] points)
        {
            positions = (Vector3[])points.Clone();
        }
    }
}
