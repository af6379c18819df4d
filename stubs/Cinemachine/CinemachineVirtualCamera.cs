// Stand-in for Cinemachine.CinemachineVirtualCamera (Cinemachine, not rebuilt): each frame it drives the main
// camera: position from the Follow target (x, y) plus noise, rotation from its own, size from its lens.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5f };

        // The component of type T on this object or a child.
        public T GetCinemachineComponent<T>()
        {
            return GetComponentInChildren<T>(true);
        }

        void LateUpdate()
        {
            Camera cam = Camera.main;
            if (cam == null)
                return;
            Vector3 target = Follow != null ? Follow.position : transform.position;
            Vector3 pos = cam.transform.position;
            pos.x = target.x;
            pos.y = target.y;
            CinemachineBasicMultiChannelPerlin noise = GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            if (noise != null && noise.isActiveAndEnabled)
            {
                Vector2 offset = noise.Offset();
                pos.x += offset.x;
                pos.y += offset.y;
            }
            cam.transform.position = pos;
            cam.transform.rotation = transform.rotation;
            cam.orthographicSize = m_Lens.OrthographicSize;
        }
    }

    [System.Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }
}
