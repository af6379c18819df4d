/*
 * Runs one scripted level against a single enemy. It sets up both teams' players, colors, armies,
 * towers and coin collectors, then drives a dialogue-led script. A coroutine ticks every 0.2 real
 * seconds through a string state: when the opening dialogue (sequence 0) ends, the AI is enabled;
 * once the enemy tower falls below half health, a dragon spawns and sequence 1 is shown. On a win,
 * sequence 2 plays first and the real game-over runs only when it ends, while a loss goes straight
 * through.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Lvl16Controller : BaseGameController
{
    public LocalPlayerSO lvlEnemy;
    public UnitData[] towersSets;
    public UnitData[] unitsSets;
    public UnitData[] enemyUnits;
    public CoinsCollector[] coinsCollectors;
    public CoinsSettings coinsSet;
    public string dialogFile;
    public UnitSettings dragonSettings;
    public BaseAI ai;

    private DialogXMLParser parsedDialog;
    private int gameResult;

    private string dialogueSeq;
    private float seqTime;
    private string prevSeq = string.Empty;

    protected override void InitPlayers()
    {
        //Local player
        if (MyLocalPlayer.inst != null)
        {
            teams[0].playerInfo = CreateLoclaPlayerInfo();
        }
        else
        {
            teams[0].playerInfo = CreatePlayerBySO(localPlayer);
        }

        // Enemy
        PlayerInfo enemyInfo = CreatePlayerBySO(lvlEnemy);
        // Invert second color if flag have the same colors
        if (enemyInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum)
        {
            int buf = enemyInfo.primaryColorNum;
            enemyInfo.primaryColorNum = enemyInfo.secondaryColorNum;
            enemyInfo.secondaryColorNum = buf;
        }
        teams[1].playerInfo = enemyInfo;

        // Team color is taken from the primary number only, so this runs after the swap.
        for (int i = 0; i < teams.Length; i++)
        {
            // Set colors from pre-defined color set
            teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
            teams[i].flagTexture = teams[i].playerInfo.flagTexture;
        }
    }

    protected override void InitArmies()
    {
        UnitData[] myUnitSets = GetLocalArmy(unitsSets);
        teams[0].army = myUnitSets;
        PopulateUnitPool(myUnitSets);

        teams[1].army = enemyUnits;
        PopulateUnitPool(enemyUnits);
        
        
        for (int i = 0; i < teams.Length; i++)
        {
            // towersSets is indexed by team, so it needs an entry for every team.
            teams[i].tower = InstTower(i, towersSets[i]);
        }
    }
 
    /// <summary>
    /// Every team is disabled first, and a result above zero counts as a win. The result is kept in
    /// gameResult so OnDialogSequenceEnd can pass it on once the win dialogue ends.
    /// </summary>
    public override void GameOver(int result)
    {
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].Disable();
        }
        gameResult = result;
        if (gameResult > 0)
        {
            InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);
        } 
        else
        {
            GameOverAfterDialogue(gameResult);
        }
    }

    private void GameOverAfterDialogue(int result)
    {
        base.GameOver(result);

        // Progress and the chest reward apply only to wins with a local player. A chest is added
        // only when UpdateProgress returns true and the network object exists.
        if (result > 0 && MyLocalPlayer.inst != null)
        {
            bool giveChest = MyLocalPlayer.inst.UpdateProgress(0,15);
            if (SparksNet.inst != null && giveChest)
            {
                SparksNet.inst.myPlayer.AddChest(0);
            }
        }
    }

    private void InitDragon()
    {
        enemyTeam.spawner.InstSpawnLocal(dragonSettings);
    }

    public override void Restart()
    {
        base.Restart();
        foreach (var tw in lvlObjs.watchTowers)
        {
            tw.Init();
        }
        // Clearing the state makes SlowUpdate idle until sequence 0 ends again, and the AI stays
        // disabled until then.
        dialogueSeq = string.Empty;
        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);
        myTeam.coinsCollector.StartSpawner();
        enemyTeam.coinsCollector.StartSpawner();
        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
    }

    protected override void TeamsInit()
    {
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].coinsCollector = coinsCollectors[i];
            teams[i].coinsCollector.team = teams[i];
            teams[i].coinsCollector.Init(coinsSet);
        }
        // The spawners are started here and again in Restart.
        myTeam.coinsCollector.StartSpawner();
        enemyTeam.coinsCollector.StartSpawner();
  
        base.TeamsInit();
    }

    public  override void TowerDestroyed(BaseTower tower)
    {
        base.TowerDestroyed(tower);
    }

    public override void AllPlayersReady()
    {
        base.AllPlayersReady();
        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);
        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
    }

    private void OnDialogLineShowed(int seq, int line)
    {
    }

    private void OnDialogSequenceEnd(int seq)
    {
        // Sequence 0 starts the scripted state machine and sequence 2 completes a win; sequence 1
        // needs no follow-up.
        switch (seq)
        {
            case 0:
                dialogueSeq = "Init";
                break;
            case 2:
                GameOverAfterDialogue(gameResult);
                break;
        }
    }

    void SlowUpdate()
    {
        switch (dialogueSeq)
        {
            case "Init":
                ai.EnableBehaviour();
                dialogueSeq = "WaitTowerDmg";
                break;
            case "WaitTowerDmg":
                // Triggers once, e.g. with health 1000 when actHealth drops below 500 (exactly 500
                // does not).
                if (enemyTeam.tower.actHealth < enemyTeam.tower.settings.health * 0.5f)
                {
                    InitDragon();
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
                    // Moving to a state with no action stops the dragon from spawning twice.
                    dialogueSeq = "WaitForEndOfGame";
                }
                break;
            case "WaitForEndOfGame":
                break;
        }
        // seqTime counts seconds spent in the current state and resets to 0 on the tick where the
        // state changes.
        seqTime += 0.2f;
        if (prevSeq != dialogueSeq)
        {
            seqTime = 0;
        }
        prevSeq = dialogueSeq;
    }

    private IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            // Real-time waits keep the script ticking even when the time scale is zero.
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

    protected override void Init()
    {
        base.Init();
        foreach (var tw in lvlObjs.watchTowers)
        {
            tw.Init();
        }
        dialogueSeq = string.Empty;
        StartCoroutine(SlowUpdateCoroutine());
        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
        InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;
        // The dialog is parsed here, and every later ShowDialog call indexes its sequences.
        parsedDialog = DialogXMLParser.Load(dialogFile);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Handlers are removed only if the UI and its dialog window still exist.
        if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
            InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
        }
    }
}
