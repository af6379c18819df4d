/*
 * Controls a level where the enemy AI waits for the opening dialog. Restart and AllPlayersReady
 * show dialog sequence 0 and set up the AI in a disabled state. When that sequence ends,
 * OnDialogSequenceEnd sets the state to Init. The next SlowUpdate tick, run every 0.2 real
 * seconds, then enables the AI and parks in WaitForEndOfGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lvl4Controller : BaseGameController
{
    public LocalPlayerSO lvlEnemy;

    public UnitData[] towersSets;
    public UnitData[] unitsSets;


    public UnitData[] enemyUnits;

    public string dialogFile;
    public BaseAI ai;

    private DialogXMLParser parsedDialog;

    string prevSeq = "";
    /// <summary>
    /// Level state read by SlowUpdate; an empty value matches no case and leaves the AI disabled.
    /// </summary>
    string dialogueSeq;

    /// <summary>
    /// Time in the current state in 0.2 second steps, reset on the tick the state changes.
    /// </summary>
    float seqTime = 0;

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
        // A primary colour shared with the local player is swapped with the enemy's secondary
        // colour to keep the teams distinct.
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
            // On a win, progress is recorded and a chest is granted only for a new best.
            bool newceil = MyLocalPlayer.inst.UpdateProgress(0, 3);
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

        // Clearing the state means the AI stays off until dialog sequence 0 is finished again.
        dialogueSeq = "";

        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10);

        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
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
        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
    }


    private void OnDialogSequenceEnd(int seq)
    {
        switch (seq)
        {
            case 0:
                {
                    // Only the end of sequence 0 matters here; the switch to Init is picked up by
                    // the next SlowUpdate tick, up to 0.2 seconds later.
                    dialogueSeq = "Init";
                }
                break;
            default:
                break;
        }

    }



    void SlowUpdate()
    {
        switch (dialogueSeq)
        {
            case "Init":
                ai.EnableBehaviour();
                // Moving straight to a waiting state means EnableBehaviour is called only once for
                // each Init.
                dialogueSeq = "WaitForEndOfGame";

                break;
            case "WaitForEndOfGame":
                break;
        }

        seqTime += 0.2f;
        if (prevSeq != dialogueSeq)
        {
            seqTime = 0;
        }
        prevSeq = dialogueSeq;

    }

    IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            // Realtime waiting keeps the tick independent of Time.timeScale.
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

        dialogueSeq = "";

        StartCoroutine(SlowUpdateCoroutine());


        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;

        parsedDialog = DialogXMLParser.Load(dialogFile);
        // The dialog window event is subscribed before any dialog is shown, so the end of sequence
        // 0 is not missed.
        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10.0f);


    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes only while the UI singleton and its window still exist.
        if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
        }
    }



}
