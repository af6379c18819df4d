// Stand-in for UnityEngine.Rigidbody2D (Unity engine, not rebuilt): gravity, drag and forces in the fixed step; no rotation.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float drag;
        public float mass = 1f;
        public bool simulated = true;
        RigidbodyType2D type;
        [NonSerialized] Vector2 force;

        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static)
                    velocity = Vector2.zero;
            }
        }

        // Relative to the object's position: the centre of the body's solid colliders.
        public Vector2 centerOfMass
        {
            get
            {
                // Unlike Unity, which takes the mass-weighted centre of the collider shapes, this
                // stub takes the centre of the box that encloses all their bounds. For uneven or
                // overlapping colliders the two give different points.
                Bounds all = new Bounds();
                bool any = false;
                foreach (Collider2D c in Physics2D.colliders)
                {
                    if (c.isTrigger || !c.isActiveAndEnabled || c.attachedRigidbody != this)
                        continue;
                    if (any)
                        all.Encapsulate(c.bounds);
                    else
                        all = c.bounds;
                    any = true;
                }
                return any ? (Vector2)(all.center - transform.position) : Vector2.zero;
            }
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
                return;
            if (mode == ForceMode2D.Impulse)
                velocity += f / mass;
            else
                force += f;
        }

        internal void Integrate(float dt)
        {
            velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            velocity *= 1f / (1f + drag * dt);
            transform.position += (Vector3)(velocity * dt);
        }

        internal override void OnComponentAttached()
        {
            Physics2D.bodies.Add(this);
        }

        internal override void OnComponentDestroyed()
        {
            Physics2D.bodies.Remove(this);
        }
    }
}
