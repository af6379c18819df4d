// Stand-in for UnityEngine.BoxCollider2D (Unity engine, not rebuilt): a box of `size` around `offset`.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] LocalPoints()
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }
}
