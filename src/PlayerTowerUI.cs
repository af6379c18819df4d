/*
 * Tower panel for a team, whose team must be set before Init. Init shows the player's name in the
 * team colour at full health; UpdateTowerHealth sets the fill to actHealth over maxHealth, so 30
 * over 120 gives 0.25.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTowerUI : MonoBehaviour
{
    public TMP_Text nameText;
    public Image healthFill;
    [HideInInspector]
    public Team team;

    public void Init()
    {
        nameText.text = team.playerInfo.dispName;
        healthFill.color = team.color;
        healthFill.fillAmount = 1f;
    }

    public void UpdateTowerHealth(float actHealth, float maxHealth)
    {
        healthFill.fillAmount = actHealth / maxHealth;
    }
}
