/*
 * Runs a scripted tutorial level against a fixed enemy whose tower is a BogeyTower. Init starts a
 * coroutine that calls SlowUpdate every 0.2 real seconds, subscribes to the dialog window's events
 * and loads the dialog file. Dialog events and the tutorSeq state machine unlock and lock the five
 * spawners one at a time and point the tutorial hint at spawner buttons or newly spawned units.
 * The last step turns off the enemy tower's strong regeneration. A won game waits two real seconds
 * before finishing and updating player progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lvl1Controller : BaseGameController
{
    /// <summary>
    /// Names of the tutorial steps that SlowUpdate moves through, in this order; an empty tutorSeq
    /// means no step is active.
    /// </summary>
    const string
        seqInit = "Init",
        seqBobSpawn = "BobSpawn",
        seqBobObstacle = "BobObstacle",
        seqBobJump = "BobJump",
        seqMadmanSpawn = "SpawnMadMan",
        seqMadTutor = "MadTutor",
        seqMadAtack = "MadAtack",
        seqAimSpawn = "AimSpawn",
        seqAimAtack = "AimAtack",
        seqSoldSpawn = "SoldSpawn",
        seqSoldAtack = "SoldAtack";

    public LocalPlayerSO lvlEnemy;
    public UnitData[] towersSets;
    public UnitData[] unitsSets;

    [Header("tutorial")]
    public TutorialSO tutor;
    public string dialogFile;
    public float timeToAttackBogey;

    DialogXMLParser parsedDialog;

    Coroutine gameOverDalayCoroutine;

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

        // When both players share a primary color, the enemy's primary and secondary colors are
        // swapped so the two teams get different colors.
        if (enemyInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum)
        {
            int color = enemyInfo.primaryColorNum;
            enemyInfo.primaryColorNum = enemyInfo.secondaryColorNum;
            enemyInfo.secondaryColorNum = color;
        }

        teams[1].playerInfo = enemyInfo;

        for (int a = 0; a < teams.Length; a++)
        {
            teams[a].color = playerColors.GetColor(teams[a].playerInfo.primaryColorNum);
            teams[a].flagTexture = teams[a].playerInfo.flagTexture;
        }
    }

    protected override void InitArmies()
    {
        var army = GetLocalArmy(unitsSets);
        teams[0].army = army;
        PopulateUnitPool(army);

        // The enemy army holds five null entries, so Team.Init hides every spawner button for that
        // team if it has a spawner UI.
        teams[1].army = new UnitData[5];

        for (int a = 0; a < teams.Length; a++)
        {
            teams[a].tower = InstTower(a, towersSets[a]);
        }
    }

    public override void GameOver(int result)
    {
        for (int a = 0; a < teams.Length; a++)
        {
            teams[a].Disable();
        }

        // Teams are disabled for any result, but only a positive result schedules the delayed
        // finish. Any pending delay is stopped first so that only one runs.
        if (result > 0)
        {
            if (gameOverDalayCoroutine != null)
            {
                StopCoroutine(gameOverDalayCoroutine);
                gameOverDalayCoroutine = null;
            }

            gameOverDalayCoroutine = StartCoroutine(GameOverDelay(result));
            tutor.Hide();
        }
    }

    /// <summary>
    /// Waits in real time, so a changed time scale does not affect it. Clearing the handle before
    /// finishing tells Restart and GameOver that nothing is pending.
    /// </summary>
    IEnumerator GameOverDelay(int result)
    {
        yield return new WaitForSecondsRealtime(2f);

        gameOverDalayCoroutine = null;

        GameOveDelayed(result);
    }

    void GameOveDelayed(int result)
    {
        base.GameOver(result);

        if (result > 0 && MyLocalPlayer.inst != null)
        {
            // The chest is added only when UpdateProgress reports one is earned and the online
            // service instance exists.
            bool giveChest = MyLocalPlayer.inst.UpdateProgress(0, 0);
            if (SparksNet.inst != null && giveChest)
            {
                SparksNet.inst.myPlayer.AddChest(0);
            }
        }

    }

    /// <summary>
    /// Cancels a pending delayed finish so it cannot end the restarted game. It then clears the
    /// tutorial step, replays the opening dialog and locks all five spawners until that dialog
    /// ends.
    /// </summary>
    public override void Restart()
    {
        if (gameOverDalayCoroutine != null)
        {
            StopCoroutine(gameOverDalayCoroutine);
            gameOverDalayCoroutine = null;
        }

        base.Restart();

        tutorSeq = string.Empty;
        tutor.Hide();

        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

        for (int a = 0; a < 5; a++)
            myTeam.spawner.spawners[a].DisableSpawner(true);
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

        for (int a = 0; a < 5; a++)
            myTeam.spawner.spawners[a].DisableSpawner(true);
    }

    string tutorSeq;

    /// <summary>
    /// Showing a line from dialog sequence 2 or 3 unlocks the matching spawner, so it becomes
    /// usable while that dialog is still shown.
    /// </summary>
    void OnDialogLineShowed(int seq, int line)
    {
        switch (seq)
        {
            case 2:
                myTeam.spawner.spawners[2].DisableSpawner(false);
                break;
            case 3:
                myTeam.spawner.spawners[3].DisableSpawner(false);
                break;
        }
    }

    /// <summary>
    /// When the opening dialog ends, spawner 0 is unlocked, its button is hinted and the step is
    /// set to Init, which starts the SlowUpdate state machine. The end of sequence 1 unlocks
    /// spawner 1 and hints its button.
    /// </summary>
    void OnDialogSequenceEnd(int seq)
    {
        switch (seq)
        {
            case 0:
                myTeam.spawner.spawners[0].DisableSpawner(false);

                tutor.Show(0, myTeam.spawnerUI.spawnerUIs[0].transform);

                tutorSeq = seqInit;
                break;
            case 1:
                myTeam.spawner.spawners[1].DisableSpawner(false);
                tutor.Show(2, myTeam.spawnerUI.spawnerUIs[1].transform);
                break;
        }
    }

    float seqTime;

    int bobJumpCnt;
    bool bobPregGrounded;
    string prevSeq = string.Empty;

    /// <summary>
    /// Advances the tutorial by at most one step per call. Steps that wait for a spawn check
    /// myTeam.units.Count and then index units by spawn order, so unit 0 is the first spawned unit
    /// and unit 1 the second. These indexes assume the list still holds those units in that order.
    /// </summary>
    void SlowUpdate()
    {
        switch (tutorSeq)
        {
            case seqInit:
                tutorSeq = seqBobSpawn;
                break;
            case seqBobSpawn:
                if (myTeam.units.Count > 0)
                {
                    // Locks spawner 0 again once the first unit exists, so only that unit is used
                    // for the jump lesson.
                    myTeam.spawner.spawners[0].DisableSpawner(true);
                    tutor.Hide();
                    tutorSeq = seqBobObstacle;
                }
                break;
            case seqBobObstacle:
                if (myTeam.units[0].forwardObstacle)
                {
                    bobJumpCnt = 0;
                    bobPregGrounded = myTeam.units[0].grounded;

                    var offs = (Vector2)(myTeam.units[0].bodyColl.bounds.center - myTeam.units[0].transform.position);
                    tutor.Show(1, myTeam.units[0].transform, offs);
                    tutorSeq = seqBobJump;
                }
                break;
            case seqBobJump:
                // Counts takeoffs as changes from grounded to airborne between 0.2 s samples.
                // After the third takeoff the next dialog starts.
                if (!myTeam.units[0].grounded && bobPregGrounded) bobJumpCnt++;
                bobPregGrounded = myTeam.units[0].grounded;


                if (bobJumpCnt > 2)
                {
                    tutor.Hide();
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
                    tutorSeq = seqMadmanSpawn;
                }
                break;
            case seqMadmanSpawn:
                if (myTeam.units.Count > 1)
                {
                    myTeam.spawner.spawners[1].DisableSpawner(true);

                    var offs = (Vector2)(myTeam.units[1].bodyColl.bounds.center - myTeam.units[1].transform.position);
                    // This hint closes itself through its callback.
                    tutor.Show(3, myTeam.units[1].transform, offs, () => { tutor.Hide(); });

                    tutorSeq = seqMadTutor;
                }
                break;
            case seqMadTutor:
                if (myTeam.units[1].atackedEnemy != null)
                {
                    tutorSeq = seqMadAtack;
                }
                break;
            case seqMadAtack:
                // Waits timeToAttackBogey seconds after the second unit first attacks, because
                // seqTime restarts whenever the step changes.
                if (seqTime > timeToAttackBogey)
                {
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);

                    tutor.Show(4, null);
                    tutorSeq = seqAimSpawn;
                }
                break;
            case seqAimSpawn:
                if (myTeam.units.Count > 2)
                {
                    myTeam.spawner.spawners[2].DisableSpawner(true);

                    tutorSeq = seqAimAtack;
                }
                break;
            case seqAimAtack:
                if (seqTime > timeToAttackBogey)
                {
                    InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[3], 3);

                    tutorSeq = seqSoldSpawn;
                }
                break;
            case seqSoldSpawn:
                if (myTeam.units.Count > 3)
                {
                    // After the fourth unit spawns, all five spawners are unlocked for free play.
                    for (int a = 0; a < 5; a++)
                        myTeam.spawner.spawners[a].DisableSpawner(false);

                    tutorSeq = seqSoldAtack;
                }
                break;
            case seqSoldAtack:
                if (myTeam.units[3].atackedEnemy != null)
                {
                    (enemyTeam.tower as BogeyTower).incredibleRegen = false;
                    tutor.Hide();

                    tutorSeq = string.Empty;
                }
                break;
        }

        // Grows by the coroutine's 0.2 s period and resets on the call where the step changed, so
        // it measures time in the current step. After 10 further calls in one step it reads 2.0.
        seqTime += 0.2f;

        if (prevSeq != tutorSeq)
            seqTime = 0;

        prevSeq = tutorSeq;
    }

    IEnumerator SlowUpdateCoroutine()
    {
        while (true)
        {
            SlowUpdate();
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

    protected override void Init()
    {
        base.Init();

        // The tutorial stays idle with an empty step until the opening dialog ends and
        // OnDialogSequenceEnd sets the first step.
        tutorSeq = string.Empty;

        StartCoroutine(SlowUpdateCoroutine());
        InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
        InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;

        parsedDialog = DialogXMLParser.Load(dialogFile);

        CameraController.inst.ShowPosition(Const.V3_ZERO, 10);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skips unsubscribing when the UI or its dialog window is already gone.
        if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
        {
            InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
            InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
        }
    }
}
