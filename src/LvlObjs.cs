/*
 * Holds the level's scene references: spawners, tower places, the unit pool, watch towers and
 * island sensors.
 */
using UnityEngine;

public class LvlObjs : MonoBehaviour
{
    public UnitSpawner[] spawners;
    public Transform[] towerPlaces;
    public MegaPool unitsPool;
    public WatchTowerCtrl[] watchTowers;
    public IslandSensors[] islandSens;
}
