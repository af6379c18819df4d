/*
 * Runs a two-team level against a scripted enemy that has a boss shaman. Victory needs both the
 * enemy tower destroyed and the boss killed, in either order, and the last of the two calls
 * GameOver(1); losing the own tower ends the game at once with -1. Dialogue sequence 0 opens the
 * level. When it ends, a loop that runs every 0.2 s of real time enables the enemy AI. A
 * non-negative result first shows sequence 1, and the game is only finished when that dialogue
 * ends.
 */
using UnityEngine;

public class Lvl14Controller : BaseGameController
{
    public LocalPlayerSO lvlEnemy;
    public UnitData[] towersSets;
    public UnitData[] unitsSets;
    public UnitData[] enemyUnits;
    public CoinsCollector[] coinsCollectors;
    public CoinsSettings coinsSet;
    public string dialogFile;
    public BaseAI ai;

    public UnitSettings eyeSet;

    public WizardFireUnitSettings bossSet;
    public BossShamanCtrl bossShaman;

    private DialogXMLParser parsedDialog;
    private int gameResult;
    private bool towerDestroyed;
    private bool bossKilled;
    private string prevSeq = string.Empty;
    private string dialogueSeq;
    private float seqTime;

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
        PlayerInfo levelEnemyInfo = CreatePlayerBySO(lvlEnemy);
        // When both players share a primary colour, the enemy's primary and secondary colours are
        // swapped so the teams look different.
        if (levelEnemyInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum)
        {
            int swapColorTemp = levelEnemyInfo.primaryColorNum;
            levelEnemyInfo.primaryColorNum = levelEnemyInfo.secondaryColorNum;
            levelEnemyInfo.secondaryColorNum = swapColorTemp;
        }
        teams[1].playerInfo = levelEnemyInfo;
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
            teams[i].flagTexture = teams[i].playerInfo.flagTexture;
        }
    }

    protected override void InitArmies()
    {
        UnitData[] locArmy = GetLocalArmy(unitsSets);
        teams[0].army = locArmy;
        PopulateUnitPool(locArmy);
        teams[1].army = enemyUnits;
        PopulateUnitPool(enemyUnits);

        // Adds a pool of 3 instances under eyeSet's unit key.
        lvlObjs.unitsPool.AddPool(eyeSet.unitKey, eyeSet.prefab, 3);
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].tower = InstTower(i, towersSets[i]);
        }
    }

    public override void GameOver(int result)
    {
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].Disable();
        }
        gameResult = result;
        // A non-negative result only shows the closing dialogue; OnDialogSequenceEnd later calls
        // GameOverAfterDialogue with the stored result.
        if (result >= 0)
        {
            InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
        }
        else
        {
            base.GameOver(result);
        }
    }

    private void GameOverAfterDialogue(int result)
    {
        base.GameOver(result);
        // Progress is updated only on a positive result with a local player present. The chest is
        // added only when UpdateProgress returns true and SparksNet.inst exists.
        if (result > 0 && MyLocalPlayer.inst != null)
        {
            bool progress = MyLocalPlayer.inst.UpdateProgress(0, 13);
            if (SparksNet.inst != null && progress)
            {
                SparksNet.inst.myPlayer.AddChest(0);
            }
        }
    }

    private void OnDialogSequenceEnd(int seq)
    {
        // Sequence 0 (intro) starts the "Init" state, and sequence 1 (outro) finishes the game.
        if (seq == 0)
        {
            dialogueSeq = "Init";
        }
        else if (seq == 1)
        {
            GameOverAfterDialogue(gameResult);
        }
    }

    private void SlowUpdate()
    {
        // A small state machine: an empty state waits; "Init" enables the AI once and then moves
        // to "WaitForEndOfGame".
        switch (dialogueSeq)
        {
            case "Init":
                ai.EnableBehaviour();
                dialogueSeq = "WaitForEndOfGame";
                break;
            case "WaitForEndOfGame":
                break;
        }
        // seqTime counts the seconds spent in the current state, in steps of 0.2, and returns to
        // zero on each state change.
        seqTime += 0.2f;
        if (prevSeq != dialogueSeq)
        {
            seqTime = 0f;
        }
        prevSeq = dialogueSeq;
    }

    System.Collections.IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            // Realtime waiting keeps this loop running even when the time scale is zero.
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

    public override void Restart()
    {
        base.Restart();
        foreach (WatchTowerCtrl wt in lvlObjs.watchTowers)
        {
            wt.Init();
        }
        dialogueSeq = string.Empty;
        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);
        myTeam.coinsCollector.StartSpawner();
        enemyTeam.coinsCollector.StartSpawner();
        CameraController.inst.ShowPosition(enemyTeam.tower.transform.position, 10f);
        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
        // The boss is given its settings and the enemy team before Init, then both win flags are
        // reset.
        bossShaman.settings = bossSet;
        bossShaman.team = enemyTeam;
        bossShaman.Init();

        towerDestroyed = false;
        bossKilled = false;

        // Putting the boss in enemyTeam.units makes it a candidate for unit scans that read
        // enemy.units.
        enemyTeam.units.Add(bossShaman);
    }

    protected override void TeamsInit()
    {
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].coinsCollector = coinsCollectors[i];
            teams[i].coinsCollector.team = teams[i];
            teams[i].coinsCollector.Init(coinsSet);
        }
        // The coin spawners start here, and Restart starts them again.
        myTeam.coinsCollector.StartSpawner();
        enemyTeam.coinsCollector.StartSpawner();

        base.TeamsInit();
    }

    private void CheckWinState()
    {
        if (bossKilled && towerDestroyed)
        {
            GameOver(1);
        }
    }

    public void BoosKilled()
    {
        bossKilled = true;
        CheckWinState();
    }

    public override void TowerDestroyed(BaseTower tower)
    {
        if (tower.team == myTeam)
        {
            GameOver(-1);
        }
        else
        {
            towerDestroyed = true;
            ai.DisableSpawner();
            // Only a living boss is switched to a dynamic body. The enemy team then targets the
            // boss's transform.
            if (!bossKilled)
            {
                bossShaman.EnableleUnit();
            }
            enemyTeam.SetTarget(bossShaman.transform);
            CheckWinState();
        }
    }

    public override void AllPlayersReady()
    {
        base.AllPlayersReady();
        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);
        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
        enemyTeam.units.Add(bossShaman);
    }

    protected override void Init()
    {
        base.Init();
        foreach (WatchTowerCtrl wt in lvlObjs.watchTowers)
        {
            wt.Init();
        }
        dialogueSeq = string.Empty;
        StartCoroutine(SlowUpdateCoroutine());

        bossShaman.settings = bossSet;
        bossShaman.team = enemyTeam;
        bossShaman.Init();
        towerDestroyed = false;
        bossKilled = false;
        // The handler is subscribed here and removed again in OnDestroy.
        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
        parsedDialog = DialogXMLParser.Load(dialogFile);
        CameraController.inst.ShowPosition(enemyTeam.tower.transform.position, 10f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
        }
    }
}
