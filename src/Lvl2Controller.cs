/*
 * Runs the tutorial level. The enemy tower starts at a tenth of its health and the player's five
 * spawners start disabled. Dialogue events and a 0.2-second realtime poll over a string step then
 * open the spawners one at a time. The end of the first dialogue starts alternating press and drag
 * hints along with the poll. The poll waits for the enemy tower to come on screen, then for the
 * first unit to spawn and hit its obstacle, then keeps offering a second spawner whenever the
 * player runs short of soldiers.
 */
using System.Collections;
using UnityEngine;

public class Lvl2Controller : BaseGameController
{
   
    public LocalPlayerSO lvlEnemy;

    public UnitData[] towersSets;
    public UnitData[] unitsSets;
    public UnitData[] enemyUnits;

    [Header("tutorial")]
    public TutorialSO tutor;
    public string dialogFile;
    private DialogXMLParser parsedDialog;
    private string tutorSeq;
    private string prevSeq = string.Empty;
    private float seqTime;
    private Camera cam;
    private int prevCnt;
    public Lvl2DummyAI dummyAi;
    public GameObject obstacle;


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
        base.GameOver(result);

        if (result > 0 && MyLocalPlayer.inst != null)
        {
            // A chest is added only if UpdateProgress returns true and the network instance
            // exists.
            bool giveChest = MyLocalPlayer.inst.UpdateProgress(0, 1);
            if(SparksNet.inst != null && giveChest)
            {
                SparksNet.inst.myPlayer.AddChest(0);
            }
        }
    }

    public override void Restart()
    {
        base.Restart();
        tutorSeq = string.Empty;
        tutor.Hide();

        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

        // Spawners 0 to 4 are closed; later dialogue lines and poll steps reopen 0 and 1.
        for (int i = 0; i < 5; i++)
            myTeam.spawner.spawners[i].DisableSpawner(true);

        dummyAi.DisableBehaviour();
        obstacle.SetActive(true);

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10);

        // A tenth of full health, so 500 becomes 50; UpdateHealth is called after the value
        // changes.
        enemyTeam.tower.actHealth = enemyTeam.tower.settings.health * 0.1f;
        enemyTeam.tower.UpdateHealth();
    }

    protected override void TeamsInit()
    {
        base.TeamsInit();
        // Matches Restart: the obstacle is active, the camera is on the player's tower and the
        // enemy tower is at a tenth of its health.
        obstacle.SetActive(true);
        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10);

        enemyTeam.tower.actHealth = enemyTeam.tower.settings.health * 0.1f;
        enemyTeam.tower.UpdateHealth();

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
            myTeam.spawner.spawners[i].DisableSpawner(true);
    }

    /// <summary>
    /// Any line of sequence 1 opens spawner 0 and points hint 2 at its button. Sequence 2 points
    /// hint 4 at the newest unit, offset by its body collider's centre minus its transform
    /// position.
    /// </summary>
    private void OnDialogLineShowed(int seq, int line)
    {
        switch (seq)
        {
            case 1:
                myTeam.spawner.spawners[0].DisableSpawner(false);
                tutor.Show(2, myTeam.spawnerUI.spawnerUIs[0].transform, Const.V2_ZERO);
                break;

            case 2:
                int ind = myTeam.units.Count - 1;
                Vector2 centerOffset = myTeam.units[ind].bodyColl.bounds.center - myTeam.units[ind].transform.position;
                tutor.Show(4, myTeam.units[ind].transform, centerOffset, () => { tutor.Hide(); });
                break;
                
            default:
                break;
        }
    }

    /// <summary>
    /// Press and Drag show hints at x offsets 3 and -3, and each starts the other when it
    /// completes, so the two alternate until another hint replaces them.
    /// </summary>
    void Press()
    {
        tutor.Show(0, null, new Vector2(3, 0), () => {
            Drag();
        });
    }

    void Drag()
    {
        tutor.Show(1, null, new Vector2(-3, 0), () => {
            Press();
        });
    }

    private void OnDialogSequenceEnd(int seq)
    {
        switch (seq)
        {
            case 0:
                // The end of sequence 0 starts the hint loop and the poll's first step.
                Press();
                tutorSeq = "Init";
                break;

            default:
                break;
        }
    }

    void SlowUpdate()
    {
        switch (tutorSeq)
        {
            case "Init":
                // Caches the camera used by the on-screen test in the next step.
                cam = Camera.main;
                tutorSeq = "OrksSpawn";
                break;
                
            case "OrksSpawn":
                Vector3 vp = cam.WorldToViewportPoint(enemyTeam.tower.transform.position);
                // Viewport coordinates between 0 and 1 on both axes mean the enemy tower is
                // visible.
                if (vp.x > 0 && vp.x < 1 && vp.y > 0 && vp.y < 1)
                {
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
                    dummyAi.Init(enemyTeam, myTeam);
                    tutor.Hide();
                    tutorSeq = "BobSpawn";
                }

                break;
            case "BobSpawn":
                // Once the first unit exists, spawner 0 closes so that unit stays the only one.
                if(myTeam.units.Count > 0)
                {
                    myTeam.spawner.spawners[0].DisableSpawner(true);
                    tutor.Hide();
                    tutorSeq = "BobObstacle";
                }
                break;

            case "BobObstacle":
                if(myTeam.units[0].forwardObstacle)
                {
                    UnitController bob = myTeam.units[0];
                    if (bob.forwardObstacle)
                    {
                        // Only a collider on the first layer of the team's obstacle mask counts.
                        // The unit is then frozen, the obstacle removed and spawner 1 opened.
                        int layer = bob.forwardSensor.hits[0].gameObject.layer;
                        if (layer == LayerHelper.GetFirstLayerIndex(myTeam.settings.obstacles))
                        {
                            myTeam.units[0].lockMovements = true;

                            obstacle.SetActive(false);
                            myTeam.spawner.spawners[1].DisableSpawner(false);
                            tutorSeq = "HaveNoSoldier";
                        }
                    }
                }
                break;

            case "HaveNoSoldier":
                // Runs for a single tick: it opens spawner 1, shows hint 3 and records the unit
                // count to compare against.
                myTeam.spawner.spawners[1].DisableSpawner(false);
                tutor.Show(3, myTeam.spawnerUI.spawnerUIs[1].transform, Const.V2_ZERO, () => { tutor.Hide(); });
                tutorSeq = "SoldSpawn";
                prevCnt = myTeam.units.Count;
                break;

            case "SoldSpawn":
                // A larger count means a soldier spawned, and that soldier's death sends the poll
                // back to HaveNoSoldier. prevCnt is refreshed every tick, so losses lower the
                // baseline too.
                if (myTeam.units.Count > prevCnt)
                {
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);
                    myTeam.spawner.spawners[1].DisableSpawner(true);
                    tutorSeq = "WaitForEndOfGame";
                    int ind = myTeam.units.Count - 1;
                    myTeam.units[ind].OnDeadEvtReg((IDamagable u) =>
                    {
                        tutorSeq = "HaveNoSoldier";
                    });

                }
                prevCnt = myTeam.units.Count;
                break;

            case "WaitForEndOfGame":
                // With fewer than two units left, the soldier offer repeats.
                if(myTeam.units.Count < 2)
                {
                    tutorSeq = "HaveNoSoldier";
                }
                break;
            default:
                break;
        }

        seqTime += 0.2f;

        if (prevSeq != tutorSeq)
            seqTime = 0f;

        prevSeq = tutorSeq;
    }

    IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            yield return new WaitForSecondsRealtime(.2f);
        }
    }

    override protected void Init()
    {
        base.Init();
        // The poll stays idle until dialogue sequence 0 ends and sets Init.
        tutorSeq = string.Empty;
        StartCoroutine(SlowUpdateCoroutine());

        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
        InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;
        parsedDialog = DialogXMLParser.Load(dialogFile);
        CameraController.inst.ShowPosition(Const.V3_ZERO, 10);
    }

    override protected void OnDestroy()
    {
        base.OnDestroy();

        if(InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
            InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
        }
    }

}
