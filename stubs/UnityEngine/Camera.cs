// Stand-in for UnityEngine.Camera (Unity engine, not rebuilt): an orthographic projection from the camera's
// position, rotation, orthographicSize and aspect onto a screen of Screen.width x Screen.height pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public float orthographicSize = 5f;
        float fixedAspect;

        // The first active camera tagged "MainCamera", else the first active camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in all)
                {
                    if (!c.isActiveAndEnabled)
                        continue;
                    if (c.tag == "MainCamera")
                        return c;
                    if (first == null)
                        first = c;
                }
                // With no active camera tagged MainCamera this gives the first active camera,
                // while Unity's Camera.main gives null.
                return first;
            }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        // Width over height of the screen unless set.
        public float aspect
        {
            get { return fixedAspect > 0f ? fixedAspect : (float)pixelWidth / pixelHeight; }
            set { fixedAspect = value; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The projection here is always orthographic, while Unity projects in perspective
            // unless the camera is set to orthographic.
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((v.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth,
                (v.y / orthographicSize + 1f) * 0.5f * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 v = new Vector3((position.x / pixelWidth * 2f - 1f) * orthographicSize * aspect,
                (position.y / pixelHeight * 2f - 1f) * orthographicSize, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        internal override void OnComponentAttached()
        {
            all.Add(this);
        }

        internal override void OnComponentDestroyed()
        {
            all.Remove(this);
        }
    }
}
