/*
 * Countdown label that trails a world transform at a fixed offset and shows the remaining seconds
 * as h:mm:ss, or "Open" at zero or below.
 */
using TMPro;
using UnityEngine;

public class ChestCountDown : MonoBehaviour
{
    public TMP_Text timeText;

    private Transform follow;
    private Vector2 offset;

    public void SetTransform(Transform target, Vector2 _offset)
    {
        follow = target;
        offset = _offset;
        gameObject.SetActive(true);
        // Called once here so the label is already at the target on its first shown frame.
        LateUpdate();
    }

    public void SetValue(int seconds)
    {
        timeText.text = TimeLeft(seconds);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (follow != null)
        {
            transform.position = follow.position + (Vector3)offset;
        }
    }

    public static string TimeLeft(int seconds)
    {
        if (seconds <= 0)
        {
            return "Open";
        }
        // Hours are not wrapped into days: 3725 gives 1:02:05 and 90000 gives 25:00:00.
        return seconds / 3600 + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }
}
