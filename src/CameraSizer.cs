using UnityEngine;

// Keeps the view width of the reference aspect on any screen
public class CameraSizer : MonoBehaviour
{
    public Cinemachine.CinemachineVirtualCamera camCM;
    public float targetCamSize = 5f;
    public float refAspect = 16f / 9f;

    void Start()
    {
        SetSize(targetCamSize);
    }

    public void SetSize(float size)
    {
        targetCamSize = size;
        float aspect = (float)Screen.width / Screen.height;
        camCM.m_Lens.OrthographicSize = size * refAspect / aspect;
    }
}
