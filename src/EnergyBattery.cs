/*
 * Energy bar for a team. Each frame it fills by energy over actMaxEnergy and shows the whole
 * units. BatteryDecline flashes the fill in declineColor for declineTime seconds, timed with
 * unscaled time so the flash still ends while the game is paused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyBattery : MonoBehaviour
{
    public Image fill;
    public TMP_Text valueText;
    public Color declineColor = Color.red;
    public float declineTime = 0.5f;
    [HideInInspector]
    public Team team;
    [HideInInspector]
    public int declineCount;

    Color normalColor;
    float declineLeft;

    void Awake()
    {
        // The colour set in the editor is kept so it can be restored after a flash.
        normalColor = fill.color;
    }

    // Not enough energy: the battery flashes
    public void BatteryDecline()
    {
        declineCount++;
        // Repeated calls restart the flash timer rather than adding to it.
        declineLeft = declineTime;
        fill.color = declineColor;
    }

    void Update()
    {
        if (team != null)
        {
            fill.fillAmount = team.energy / team.actMaxEnergy;
            // The cast truncates, so 4.9 energy shows as 4.
            valueText.text = ((int)team.energy).ToString();
        }
        if (declineLeft > 0)
        {
            declineLeft -= Time.unscaledDeltaTime;
            if (declineLeft <= 0)
                fill.color = normalColor;
        }
    }
}
