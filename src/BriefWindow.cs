/*
 * Shows or hides its own game object; Hide is simply SetState(false).
 */
using UnityEngine;

public class BriefWindow : MonoBehaviour
{
    public void Hide()
    {
        SetState(false);
    }

    public void SetState(bool state)
    {
        gameObject.SetActive(state);
    }
}
