/*
 * Pooled health bar that follows a transform at an offset. Init sets the target, scale and colour
 * and places the bar at once; SetPercent takes a fill from 0 to 1; DeInit drops the target and
 * returns the object to its pool through IPoolable.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Image fill;

    Transform follow;
    Vector2 offset;

    public void Init(Transform _follow, Vector2 _offset, float scale, Color color)
    {
        follow = _follow;
        offset = _offset;
        transform.localScale = new Vector3(scale, scale, 1f);
        fill.color = color;
        LateUpdate();
    }

    public void SetPercent(float val)
    {
        fill.fillAmount = val;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void DeInit()
    {
        // Cleared first so the pooled bar stops following the old target.
        follow = null;
        GetComponent<IPoolable>().ReturnToPool();
    }

    void LateUpdate()
    {
        // Runs in LateUpdate so the bar is placed after the target has moved this frame.
        if (follow != null)
            transform.position = follow.position + (Vector3)offset;
    }
}
