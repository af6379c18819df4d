/*
 * Builds the preview once in Start from the saved player data. A throwaway Team carries the
 * primary colour and the flag; the settings are looked up by key and level, and each menu prefab
 * is instantiated under its place and initialised.
 */
using UnityEngine;

// the menu shows the selected army: its tower and its first unit, in the player's colour and flag
public class MenuArmyPreview : MonoBehaviour
{
    public AllArmySettings allArmy;
    public ColorSO playerColors;
    public Transform towerPlace;
    public Transform unitPlace;

    [HideInInspector] public MenuTowerCtrl tower;
    [HideInInspector] public MenuUnitCtrl unit;

    void Start()
    {
        MyLocalPlayer.LocalPlayerSaveData data = MyLocalPlayer.inst.playerData;
        ArmySerData army = data.armies[data.selectedArmy];
        Team team = new Team();
        team.color = playerColors.GetColor(data.primaryColorNum);
        team.flagTexture = data.flagTexture;

        if (army.tower != null)
        {
            // The cast assumes the tower key resolves to TowerSettings; any other settings type
            // throws here.
            TowerSettings towerSet = (TowerSettings)allArmy.GetUnit(army.tower.key, army.tower.lvl);
            tower = Instantiate(towerSet.menuPrefab, towerPlace).GetComponent<MenuTowerCtrl>();
            // The settings and team are filled in before Init is called.
            tower.settings = towerSet;
            tower.team = team;
            tower.Init();
        }
        // Null slots are skipped and the loop breaks at the first filled one, so only one unit is
        // spawned: with units [null, archer, giant] the archer is shown.
        foreach (UnitSerData u in army.units)
        {
            if (u != null)
            {
                UnitSettings unitSet = (UnitSettings)allArmy.GetUnit(u.key, u.lvl);
                unit = Instantiate(unitSet.menuPrefab, unitPlace).GetComponent<MenuUnitCtrl>();
                unit.settings = unitSet;
                unit.team = team;
                unit.Init();
                break;
            }
        }
    }
}
