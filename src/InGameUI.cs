/*
 * Scene singleton exposing the battle UI references (windows, camera, tower panels, spawner UI and
 * catapult button) through the static inst, which OnDestroy clears only if it still points here.
 */
using UnityEngine;

public class InGameUI : MonoBehaviour
{
    public static InGameUI inst;

    [Header("Windows")]
    public WinLoseWindow winLose;
    public BriefWindow briefWindow;
    public GameObject wait;
    public DialogWindow dialogWindow;
    [Header("Battle")]
    public CameraController camCtrl;
    public PlayerTowerUI[] towerUis;
    public UnitSpawnerUI unitSpawnerUi;
    public CatapultBut catapultBut;

    void Awake()
    {
        inst = this;
    }

    void OnDestroy()
    {
        if (inst == this)
            inst = null;
    }
}
