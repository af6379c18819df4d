/*
 * A spawn button bound to one spawner. Init links the button and the spawner both ways and shows
 * the unit's price, and a click asks the spawner to spawn. The cooldown fill is set through
 * UpdateProgress and Done, and data.settings must be a UnitSettings or Init throws.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitSpawnButUI : MonoBehaviour
{
    public Image cooldownFill;
    public TMP_Text priceText;
    [HideInInspector]
    public UnitData data;

    UnitSpawner.Spawner spawner;

    public void Init(UnitData _data, UnitSpawner.Spawner _spawner, Team team)
    {
        data = _data;
        spawner = _spawner;
        spawner.ui = this;
        priceText.text = ((UnitSettings)data.settings).price.ToString();
        Done();
    }

    public void OnClick()
    {
        spawner.Spawn(data);
    }

    // Cooldown over or spawner switched: a disabled spawner stays covered
    public void Done()
    {
        cooldownFill.fillAmount = spawner.disabled ? 1f : 0f;
    }

    public void UpdateProgress(float val)
    {
        cooldownFill.fillAmount = val;
    }
}
