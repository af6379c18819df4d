// Stand-in for UnityEngine.PolygonCollider2D (Unity engine, not rebuilt): one closed path of local points.
namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        /// <summary>
        /// Editing an element changes the shape, whereas Unity's points returns a copy.
        /// </summary>
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Vector2[] LocalPoints()
        {
            return points;
        }
    }
}
