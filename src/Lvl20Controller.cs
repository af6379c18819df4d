/*
 * Runs the boss level: it builds both teams, their coin collectors and the boss, then a 0.2-second
 * realtime poll raises the boss state as the enemy tower loses health. Victory needs both the
 * boss's death and the enemy tower's destruction, in either order, and shows a poster of the
 * second dialogue sequence. Losing the player's own tower ends the game at once. Init loads the
 * dialogue and starts the poll, while AllPlayersReady or Restart set the sequence that wakes the
 * AI and the boss.
 */
using System.Collections;
using UnityEngine;

public class Lvl20Controller : BaseGameController
{

    public LocalPlayerSO lvlEnemy;

    public UnitData[] towersSets;
    public UnitData[] unitsSets;
    public UnitData[] enemyUnits;
    public CoinsCollector[] coinsCollectors;
    public CoinsSettings coinsSet;

    public string dialogFile;
    public BaseAI ai;
    public OrkGiantUnitSettings bossSet;
    public BossBigCtrl bossBig;
    private DialogXMLParser parsedDialog;

    public PosterDialog poster1;
    public PosterDialog poster2;

    private int gameResult;

    private bool towerDestroyed;
    private bool bossKilled;

    private string dialogueSeq;
    private string prevSeq = string.Empty;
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
        PlayerInfo enemyInfo = CreatePlayerBySO(lvlEnemy);

        // If both players share a primary colour, the enemy's colours are swapped. For example, if
        // both primaries are 3 and the enemy's secondary is 5, the enemy gets 5 and 3.
        if (enemyInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum)
        {
            int tmp = enemyInfo.primaryColorNum;
            enemyInfo.primaryColorNum = enemyInfo.secondaryColorNum;
            enemyInfo.secondaryColorNum = tmp;
        }

        teams[1].playerInfo = enemyInfo;

        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
            teams[i].flagTexture = teams[i].playerInfo.flagTexture;
        }
    }

    protected override void InitArmies()
    {
        UnitData[] playerarmy = GetLocalArmy(unitsSets);

        teams[0].army = playerarmy;
        PopulateUnitPool(playerarmy);

        teams[1].army = enemyUnits;
        PopulateUnitPool(enemyUnits);

        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].tower = InstTower(i, towersSets[i]);
        }
    }

    public override void GameOver(int result)
    {
        // Used for defeat: it disables every team and keeps the result before the base handling
        // runs.
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].Disable();
        }

        gameResult = result;
        base.GameOver(result);
    }

    /// <summary>
    /// Victory path: it calls the base GameOver directly, so teams are not disabled here. A chest
    /// is added only when UpdateProgress returns true and the network instance exists.
    /// </summary>
    void GameOverAfterDialogue(int result)
    {
        base.GameOver(result);

        if (result > 0 && MyLocalPlayer.inst != null)
        {
            bool giveChest = MyLocalPlayer.inst.UpdateProgress(0, 19);
            if (SparksNet.inst != null && giveChest)
            {
                SparksNet.inst.myPlayer.AddChest(0);
            }
        }
    }

    public override void Restart()
    {
        base.Restart();
        foreach (var tower in lvlObjs.watchTowers)
        {
            tower.Init();
        }

        // Setting Init makes the next poll tick enable the AI and put the boss back in state 0.
        dialogueSeq = "Init";
        myTeam.coinsCollector.StartSpawner();
        enemyTeam.coinsCollector.StartSpawner();

        CameraController.inst.ShowPosition(enemyTeam.tower.transform.position, 10);
        ai.Init(enemyTeam, myTeam);
        // The AI is set up but kept idle until the poll reaches Init.
        ai.DisableBehaviour();

        bossBig.settings = bossSet;
        bossBig.team = enemyTeam;
        bossBig.Init();
        towerDestroyed = false;
        bossKilled = false;
        enemyTeam.units.Add(bossBig);
    }

    protected override void TeamsInit()
    {
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].coinsCollector = coinsCollectors[i];
            teams[i].coinsCollector.team = teams[i];
            teams[i].coinsCollector.Init(coinsSet);
        }
        myTeam.coinsCollector.StartSpawner();
        enemyTeam.coinsCollector.StartSpawner();

        base.TeamsInit();
    }

    /// <summary>
    /// Both the boss death and the enemy tower loss call this, so the win fires on whichever comes
    /// second.
    /// </summary>
    void CheckWinState()
    {
        if (bossKilled && towerDestroyed)
        {
            poster2.ShowPoster(parsedDialog.sequences[1]);
            GameOverAfterDialogue(1);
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
            // With the enemy tower gone, spawning stops and the enemy team is pointed at the boss.
            ai.DisableSpawner();
            enemyTeam.SetTarget(bossBig.transform);
            CheckWinState();
        }
    }

    public override void AllPlayersReady()
    {
        base.AllPlayersReady();
        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();
        enemyTeam.units.Add(bossBig);

        dialogueSeq = "Init";
    }

    private void OnDialogSequenceEnd(int seq)
    {
        switch (seq)
        {
            case 0:
                break;

            case 1:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Each tick moves at most one step. Init enables the AI, then the boss goes to state 1 below
    /// 75% enemy tower health and to state 2 below 50%. With 1000 health, 740 triggers state 1 and
    /// a later tick at 490 triggers state 2. An empty sequence does nothing.
    /// </summary>
    void SlowUpdate()
    {
        switch (dialogueSeq)
        {
            case "Init":
                ai.EnableBehaviour();
                bossBig.SetState(0);
                dialogueSeq = "WaitState2";
                break;

            case "WaitState2":
                if(enemyTeam.tower.actHealth / enemyTeam.tower.settings.health < 0.75f)
                {
                    bossBig.SetState(1);
                    dialogueSeq = "WaitState3";
                }
                break;

            case "WaitState3":
                if(enemyTeam.tower.actHealth / enemyTeam.tower.settings.health < 0.5f)
                {
                    bossBig.SetState(2);
                    dialogueSeq = "WaitForEndOfGame";
                }
                break;

            case "WaitForEndOfGame":

                break;
            default:
                break;
        }

        // seqTime grows by 0.2 per tick and resets to zero whenever the step changes.
        seqTime += 0.2f;

        if (prevSeq != dialogueSeq)
            seqTime = 0f;

        prevSeq = dialogueSeq;
    }

    IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            // A realtime wait keeps the poll running even when Time.timeScale changes.
            yield return new WaitForSecondsRealtime(.2f);
        }
    }

    override protected void Init()
    {
        base.Init();
        foreach (var tower in lvlObjs.watchTowers)
        {
            tower.Init();
        }
        // An empty sequence keeps the poll idle until AllPlayersReady or Restart sets Init.
        dialogueSeq = string.Empty;
        StartCoroutine(SlowUpdateCoroutine());

        bossBig.settings = bossSet;
        bossBig.team = enemyTeam;
        bossBig.Init();
        towerDestroyed = false;
        bossKilled = false;

        // OnDestroy removes this handler.
        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;

        parsedDialog = DialogXMLParser.Load(dialogFile);
        CameraController.inst.ShowPosition(enemyTeam.tower.transform.position, 10);
        poster1.ShowPoster(parsedDialog.sequences[0]);
    }

    override protected void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes only when the UI and its dialogue window still exist.
        if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
        }
    }
}
