/*
 * Persistent singleton for currency: the first instance survives scene loads, and later copies
 * destroy themselves. It mirrors MyLocalPlayer's res array into the texts on every ResUpdated, and
 * adds or spends amounts in that array, then has the player refresh and save after a delay.
 * Spending gold is handed to MyLocalPlayer.SpentGold; other types are checked and subtracted here.
 */
using TMPro;
using UnityEngine;

public class MyResources : MonoBehaviour
{
    // index in MyLocalPlayer.gameSaveData.res
    public enum ResourceType
    {
        Gold,
        Gems
    }

    public static MyResources inst;

    public GameObject panel;
    // one per ResourceType
    public TMP_Text[] resTexts;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (inst != this)
        {
            // A duplicate from a reloaded scene is destroyed, so the first panel is kept.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        MyLocalPlayer.inst.ResUpdated += UpdateTexts;
        UpdateTexts(MyLocalPlayer.inst.gameSaveData);
    }

    void OnDestroy()
    {
        // The player instance may already be null when this object is destroyed, so unsubscribing
        // is guarded.
        if (MyLocalPlayer.inst != null)
        {
            MyLocalPlayer.inst.ResUpdated -= UpdateTexts;
        }
    }

    void UpdateTexts(MyLocalPlayer.GameSaveData data)
    {
        // Text i shows res[i], so resTexts must follow the ResourceType order.
        for (int i = 0; i < resTexts.Length; i++)
        {
            resTexts[i].text = data.res[i].ToString();
        }
    }

    public void AddResource(ResourceType type, int value)
    {
        MyLocalPlayer player = MyLocalPlayer.inst;
        player.CheckDoubleCheckRes();
        player.gameSaveData.res[(int)type] += value;
        Debug.Log(type + " +" + value + " = " + player.gameSaveData.res[(int)type]);
        player.UpdateRes();
        player.SaveGameDelayed();
    }

    public bool CheckResources(Price price)
    {
        // An equal amount counts as enough: 100 gold pays a price of 100.
        return MyLocalPlayer.inst.gameSaveData.res[(int)price.type] >= price.value;
    }

    public bool SpentResources(Price price)
    {
        MyLocalPlayer player = MyLocalPlayer.inst;
        // Gold is spent through SpentGold and its result is returned; the check below applies only
        // to other types.
        if (price.type == ResourceType.Gold)
        {
            return player.SpentGold(price.value);
        }
        if (!CheckResources(price))
        {
            return false;
        }
        // The subtraction happens only after the check passes, so this path never takes a balance
        // below zero.
        player.gameSaveData.res[(int)price.type] -= price.value;
        player.UpdateRes();
        player.SaveGameDelayed();
        return true;
    }

    public void ShowResources()
    {
        panel.SetActive(true);
    }

    public void HideResources()
    {
        panel.SetActive(false);
    }
}
