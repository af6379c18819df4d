/*
 * Drives a scripted tutorial level against a dummy AI. Restart and AllPlayersReady lock every
 * spawner and the player's catapult and show the opening dialog. Dialog line events and a state
 * machine run every 0.2 real seconds by SlowUpdateCoroutine, then unlock features one by one
 * through the string state tutorSeq. Death callbacks on units and count checks both move the
 * tutorial forward, and damage to the enemy tower jumps ahead to the closing dialogs. Once the
 * last dialog shows, the AI and all spawners are enabled for a normal match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lvl3Controller : BaseGameController
{
    public LocalPlayerSO lvlEnemy;

    public UnitData[] towersSets;

    public UnitData[] unitsSets;



    public UnitData[] enemyUnits;

    [Header("tutorial")]
    public TutorialSO tutor;

    public string dialogFile;
    public Lvl3DummyAI dummyAi;

    public GameObject obstacle;

    private DialogXMLParser parsedDialog;

    string prevSeq = "";
    /// <summary>
    /// Current tutorial state read by SlowUpdate; an empty value matches no case, so nothing
    /// advances until a dialog line sets it.
    /// </summary>
    string tutorSeq;

    /// <summary>
    /// Time spent in the current state, in 0.2 second steps, reset to 0 on the tick the state
    /// changes.
    /// </summary>
    float seqTime = 0;

    /// <summary>
    /// Unit count saved by the previous step, compared against to detect a death or a new spawn.
    /// </summary>
    int prevCnt;

    protected override void InitPlayers()
    {
        if (MyLocalPlayer.inst != null)
        {
            teams[0].playerInfo = CreateLoclaPlayerInfo();
        }
        else
        {
            teams[0].playerInfo = CreatePlayerBySO(localPlayer);
        }

        var enemyInfo = CreatePlayerBySO(lvlEnemy);
        // If both players share a primary colour, the enemy's primary and secondary are swapped so
        // the teams look different.
        if (enemyInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum)
        {
            var primaryColorNum = enemyInfo.primaryColorNum;
            enemyInfo.primaryColorNum = enemyInfo.secondaryColorNum;
            enemyInfo.secondaryColorNum = primaryColorNum;
        }
        teams[1].playerInfo = enemyInfo;

        for (var i = 0; i < teams.Length; i++)
        {
            teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
            teams[i].flagTexture = teams[i].playerInfo.flagTexture;
        }
    }


    protected override void InitArmies()
    {
        var units = GetLocalArmy(unitsSets);

        teams[0].army = units;
        PopulateUnitPool(units);

        teams[1].army = enemyUnits;
        PopulateUnitPool(enemyUnits);
        for (var i = 0; i < teams.Length; i++)
        {
            teams[i].tower = InstTower(i, towersSets[i]);
        }
    }

    public override void GameOver(int result)
    {
        base.GameOver(result);
        if (result > 0 && MyLocalPlayer.inst != null)
        {
            // On a win, progress is recorded and a chest is granted only when UpdateProgress
            // reports a new best.
            bool newceil = MyLocalPlayer.inst.UpdateProgress(0, 2);
            if (SparksNet.inst != null && newceil)
            {
                SparksNet.inst.myPlayer.AddChest(0);
            }
        }
    }

    public override void Restart()
    {
        base.Restart();

        foreach (var wt in lvlObjs.watchTowers)
        {
            wt.Init();
        }

        tutorSeq = "";
        tutor.Hide();

        // Same setup as AllPlayersReady, plus reset of watch towers and the tutorial state and
        // hiding the hint, so a restarted level begins the tutorial again.
        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);
        

        for (int i = 0; i < 5; i++)
        {
            // All five spawners of the local team stay locked until the tutorial opens them.
            myTeam.spawner.spawners[i].DisableSpawner(true);
        }

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10);
        dummyAi.Init(enemyTeam, myTeam);
        dummyAi.SpawnArchAroundWatchTower();
        dummyAi.DisableBehaviour();

        // Full cooldown with reload disabled keeps the catapult unusable until the PrepCatapolt
        // step.
        myTeam.tower.catapult.actCooldown = myTeam.tower.catapult.cooldown;
        myTeam.tower.catapult.DisableReload(true);

    }


    protected override void TeamsInit()
    {
        base.TeamsInit();

    }

    public override void TowerDestroyed(BaseTower tower)
    {
        base.TowerDestroyed(tower);

    }

    public override void AllPlayersReady()
    {
        base.AllPlayersReady();

        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

        for (int i = 0; i < 5; i++)
        {
            myTeam.spawner.spawners[i].DisableSpawner(true);
        }

        dummyAi.Init(enemyTeam, myTeam);
        dummyAi.SpawnArchAroundWatchTower();
        dummyAi.DisableBehaviour();

        myTeam.tower.catapult.actCooldown = myTeam.tower.catapult.cooldown;
        myTeam.tower.catapult.DisableReload(true);

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10);
    }


    private void OnDialogLineShowed(int seq, int line)
    {
        switch (seq)
        {
            case 0:
                {
                    // Showing any line of the opening dialog (sequence 0) opens the first spawner
                    // and starts waiting for a spawned unit.
                    myTeam.spawner.spawners[0].DisableSpawner(false);
                    tutorSeq = "MadSpawn";
                }
                break;
            case 1:
                {
                }
                break;
            case 3:
                {
                    // Lines of the closing dialogs 3 and 4 start the real match.
                    tutorSeq = "StarGame";
                }
                break;
            case 4:
                {
                    tutorSeq = "StarGame";
                }
                break;
            default:
                break;
        }
    }

    private void OnDialogSequenceEnd(int seq)
    {
    }


    /// <summary>
    /// CatapolButton and Target call each other from the hint callbacks, so the hint alternates
    /// between the catapult button and the first watch tower until it is hidden.
    /// </summary>
    void CatapolButton()
    {
        tutor.Show(0, myTeam.catapultBut.transform, Const.V2_ZERO, delegate
        {
            Target();
        });
    }
    void Target()
    {
        tutor.Show(1, lvlObjs.watchTowers[0].transform, Const.V2_ZERO, delegate
        {
            CatapolButton();
        });

    }

    void SlowUpdate()
    {
        switch (tutorSeq)
        {
            case "Init":
                tutorSeq = "MadSpawn";

                break;
            case "MadSpawn":
                {
                    if (myTeam.units.Count > 0)
                    {
                        myTeam.spawner.spawners[0].DisableSpawner(true);
                        tutorSeq = "MadDeath";
                        // Either this death callback or the count check in MadDeath moves on,
                        // whichever sees the loss first.
                        myTeam.units[myTeam.units.Count - 1].OnDeadEvtReg(delegate
                        {
                            tutorSeq = "PrepCatapolt";
                        });
                        prevCnt = myTeam.units.Count;
                    }
                }
                break;
            case "MadDeath":
                {
                    if (myTeam.units.Count < prevCnt)
                    {
                        tutorSeq = "PrepCatapolt";
                    }
                }
                break;
            case "PrepCatapolt":
                {
                    // A near-zero cooldown with reload enabled makes the catapult ready almost at
                    // once for the lesson.
                    myTeam.tower.catapult.actCooldown = 0.01f;
                    myTeam.tower.catapult.DisableReload(false);
                    CatapolButton();

                    tutorSeq = "Catapolt";
                    prevCnt = enemyTeam.units.Count;
                    enemyTeam.units[enemyTeam.units.Count - 1].OnDeadEvtReg(delegate
                    {
                        // The guard keeps a late death from pulling the tutorial back once it has
                        // moved past Catapolt.
                        if (tutorSeq == "Catapolt")
                        {
                            tutorSeq = "WtCleared";
                        }

                    });
                }
                break;
            case "Catapolt":
                {
                    if (enemyTeam.units.Count < prevCnt)
                    {
                        tutorSeq = "WtCleared";
                    }

                    // Checked after the count test, so damage to the enemy tower overrides
                    // WtCleared in the same tick.
                    if (enemyTeam.tower.actHealth < enemyTeam.tower.settings.health)
                    {
                        tutorSeq = "OrksDialog1";
                    }

                    // Stored every tick, so the next tick compares against this tick's count.
                    prevCnt = enemyTeam.units.Count;


                }

                break;
            case "WtCleared":
                {
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
                    tutor.Hide();

                    // The obstacle is shown for the capture lesson and removed again by both
                    // closing dialog states.
                    obstacle.SetActive(true);


                    if (enemyTeam.tower.actHealth < enemyTeam.tower.settings.health)
                    {
                        tutorSeq = "OrksDialog1";
                    }
                    myTeam.spawner.spawners[1].DisableSpawner(false);
                    tutorSeq = "AimSpawn";
                    prevCnt = myTeam.units.Count;
                }
                break;
            case "AimSpawn":
                {
                    if (myTeam.units.Count > prevCnt)
                    {
                        var id = myTeam.units.Count - 1;
                        // The hint is anchored at the body collider's centre, given as an offset
                        // from the unit's pivot.
                        Vector2 handleOffset = myTeam.units[id].bodyColl.bounds.center - myTeam.units[id].transform.position;
                        tutor.Show(2, myTeam.units[id].transform, handleOffset, delegate
                        {
                            tutor.Hide();

                        });
                        myTeam.spawner.spawners[1].DisableSpawner(true);
                        tutorSeq = "WaitForCapture";
                        myTeam.units[id].OnDeadEvtReg(delegate
                        {
                            if (tutorSeq == "WaitForCapture")
                            {
                                // If the pointed unit dies before capturing, the flow returns to
                                // WtCleared, which shows dialog 1 again and reopens spawner 1.
                                tutorSeq = "WtCleared";
                            }

                        });
                    }

                    if (enemyTeam.tower.actHealth < enemyTeam.tower.settings.health)
                    {
                        tutorSeq = "OrksDialog1";
                    }
                    prevCnt = myTeam.units.Count;
                }
                break;
            case "WaitForCapture":
                {
                    var u = myTeam.units[myTeam.units.Count - 1];
                    if (u.forwardObstacle)
                    {
                        var fwLayer = u.forwardSensor.hits[0].gameObject.layer;
                        // Dialog 2 is shown when the unit is blocked by something on the team's
                        // obstacle layer, and only if no dialog is already open.
                        if (fwLayer == LayerHelper.GetFirstLayerIndex(myTeam.settings.obstacles) && !InGameUI.inst.dialogWindow.IsShowed())
                        {
                            InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);
                        }
                    }

                    if (u.lockUnit)
                    {
                        tutorSeq = "OrksDialog2";
                    }

                    // Checked last, so tower damage wins over a capture seen in the same tick.
                    if (enemyTeam.tower.actHealth < enemyTeam.tower.settings.health)
                    {
                        tutorSeq = "OrksDialog1";
                    }

                }
                break;
            case "OrksDialog1":
                obstacle.SetActive(false);
                tutor.Hide();
                // The state is set before the dialog is shown, so a line callback that switches to
                // StarGame is not overwritten afterwards.
                tutorSeq = "WaitForStarGame";
                InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[3], 3);
                break;
            case "OrksDialog2":
                obstacle.SetActive(false);
                tutor.Hide();
                tutorSeq = "WaitForStarGame";
                InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[4], 4);
                break;
            case "WaitForStarGame":
                break;
            case "StarGame":
                {
                    // The enemy catapult starts on a full cooldown as the AI takes over.
                    enemyTeam.tower.catapult.actCooldown = enemyTeam.tower.catapult.cooldown;
                    dummyAi.EnableBehaviour();

                    for (int i = 0; i < 5; i++)
                    {
                        myTeam.spawner.spawners[i].DisableSpawner(false);
                    }

                    tutorSeq = "WaitForEndOfGame";
                }

                break;
            case "WaitForEndOfGame":
                break;
        }

        seqTime += 0.2f;
        // Example: on the tick the state changes seqTime is reset to 0; two unchanged ticks later
        // it reads 0.4.
        if (prevSeq != tutorSeq)
        {
            seqTime = 0;
        }
        prevSeq = tutorSeq;

    }

    IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            // Realtime waiting keeps the 0.2 second step independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(0.2f);
        }

    }

    protected override void Init()
    {

        base.Init();

        foreach (var wt in lvlObjs.watchTowers)
        {
            wt.Init();
        }

        tutorSeq = "";

        // The first SlowUpdate runs right away with tutorSeq empty, so no case reads parsedDialog
        // before it is loaded below.
        StartCoroutine(SlowUpdateCoroutine());

        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
        InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;

        parsedDialog = DialogXMLParser.Load(dialogFile);
        

        CameraController.inst.ShowPosition(Const.V3_ZERO, 10.0f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes only while the UI singleton and its dialog window still exist.
        if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
            InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
        }
    }
}
