/*
 * Holds the spawn buttons and an energy battery, whose team SetTeam sets.
 */
using UnityEngine;

public class UnitSpawnerUI : MonoBehaviour
{
    public EnergyBattery battery;
    public UnitSpawnButUI[] spawnerUIs;

    public void SetTeam(Team team)
    {
        battery.team = team;
    }
}
