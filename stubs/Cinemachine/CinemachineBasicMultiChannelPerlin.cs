// Stand-in for Cinemachine.CinemachineBasicMultiChannelPerlin (Cinemachine, not rebuilt): Perlin noise on the
// camera position, amplitude and frequency set by gains.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float m_AmplitudeGain;
        public float m_FrequencyGain = 1f;

        // About ten noise cycles a second at frequency gain 1 (the noise profile asset is not rebuilt).
        internal Vector2 Offset()
        {
            if (m_AmplitudeGain == 0f)
                return Vector2.zero;
            float t = Time.unscaledTime * m_FrequencyGain * 10f;
            return new Vector2(Mathf.PerlinNoise(t, 0.5f) * 2f - 1f, Mathf.PerlinNoise(0.5f, t) * 2f - 1f) * m_AmplitudeGain;
        }
    }
}
