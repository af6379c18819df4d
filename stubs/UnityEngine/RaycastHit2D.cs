// Stand-in for UnityEngine.RaycastHit2D (Unity engine, not rebuilt): one hit of a ray or a cast.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;

        // The hit body's transform, else the collider's, as Unity.
        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody2D rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }
}
