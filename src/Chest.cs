/*
 * Shows a chest sprite and a countdown while the assigned ChestInfo has a non-negative chest type,
 * and hides both when the type turns negative. Each frame it feeds the timer the seconds left
 * until the chest opens, measured against the server clock. A click on a real chest passes its
 * info to the chest window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Chest : MonoBehaviour, IPointerClickHandler
{
    public ChestCountDown timer;
    public Vector2 timerOffset;

    public SpriteRenderer spriteRender;

    public Sprite[] sprites;

    bool showed;

    public ChestInfo info;

    /// <summary>
    /// Show or Hide runs only when the visible state changes. Repeated updates with the same sign
    /// of chestType just replace the stored info.
    /// </summary>
    public void UpdateChest(ChestInfo _info)
    {
        info = _info;

        if (!showed)
        {
            if (info.chestType >= 0)
            {
                Show(info.chestType);
            }
        }
        else
        {
            if (info.chestType < 0)
            {
                Hide();
            }
        }
    }

    public void Show(int chestType)
    {
        spriteRender.gameObject.SetActive(true);
        timer.SetTransform(transform, timerOffset);
    
        // The sprite is reassigned only when the type differs from the last one shown.
        // prevChestType starts at -1, so the first Show always sets it.
        if(prevChestType != chestType)
        {
            spriteRender.sprite = sprites[chestType];
        }
        prevChestType = chestType;
        showed = true;
    }

    public void Open()
    {

    }

    public void Hide()
    {
        timer.Hide();
        spriteRender.gameObject.SetActive(false);
        showed = false;
    }

    void Start()
    {
        
    }

    int prevChestType = -1;

    void Update()
    {
        if (info != null && showed)
        {
            // The open moment is setUpTime plus timeToOpen. For example, with 1000 + 300 and a
            // server time of 1250, the timer gets 50. After the open moment the value goes
            // negative, and the cast truncates fractions toward zero.
            int secondsLeft = (int)(info.setUpTime + info.timeToOpen - SparksNet.inst.GetServerTimeOfflineEpoch());
            timer.SetValue(secondsLeft);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(info!=null && info.chestType >= 0)
        {
            ChestWindow.inst.Show(info);
        }
    }
}
