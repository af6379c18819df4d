/*
 * Singleton popup for one chest. Show picks the sprite by chestType, and Update then counts down
 * setUpTime + timeToOpen minus server time every frame. Hide clears the chest, which stops the
 * countdown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestWindow : MonoBehaviour
{
    public static ChestWindow inst;

    public GameObject window;
    public Image chestImage;
    public Sprite[] sprites;
    public TMP_Text timeText;

    private ChestInfo info;

    void Awake()
    {
        inst = this;
    }

    public void Show(ChestInfo _info)
    {
        info = _info;
        // chestType is used directly as an index into sprites, so it must be a valid index.
        chestImage.sprite = sprites[info.chestType];
        window.SetActive(true);
        // Update is run once here so the logged text belongs to this chest rather than to the
        // previous one.
        Update();
        Debug.Log("Chest window: chest " + info.chestType + ", " + timeText.text);
    }

    // close button
    public void Hide()
    {
        info = null;
        window.SetActive(false);
    }

    void Update()
    {
        if (info != null)
        {
            timeText.text = ChestCountDown.TimeLeft((int)(info.setUpTime + info.timeToOpen - SparksNet.inst.GetServerTimeOfflineEpoch()));
        }
    }
}
