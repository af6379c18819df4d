// Stand-in for UnityEngine.LineRenderer (Unity engine, not rebuilt): keeps the line's points.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        // As in Unity, sets up to positionCount points.
        public void SetPositions(Vector3[] points)
        {
            for (int i = 0; i < points.Length && i < positions.Length; i++)
                positions[i] = points[i];
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }
}
