/*
 * Runs a two-team level in which the local team must gather a set number of collectables before a
 * winning result counts. Init loads the dialog file, shows its first sequence on the poster and
 * starts a loop that runs every 0.2 s. At the start of each round, Restart or AllPlayersReady
 * resets the count, shows dialog sequence 1 and sets up the enemy AI with its behaviour disabled.
 * When sequence 1 ends, the loop turns the AI on. A non-negative result with too few collectables
 * first shows sequence 2, whose end ends the game with -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lvl11Controller : BaseGameController
{
	public LocalPlayerSO lvlEnemy;
	public UnitData[] towersSets;
	public UnitData[] unitsSets;
	public UnitData[] enemyUnits;
	public CoinsCollector[] coinsCollectors;
	public CoinsSettings coinsSet;
    public string dialogFile;
    public PosterDialog poster;
    public int collectablesToWin;
    public GrassCollectCtrl[] Collectables;
    public BaseAI ai;
    /// <summary>
    /// Set in Init from dialogFile; index 0 feeds the poster, 1 is the round intro and 2 is the
    /// shortfall message.
    /// </summary>
    private DialogXMLParser parsedDialog;

    public CollectableDisp collDisp;

    private int collectedCollectables;


	/// <summary>
	/// "Init" is set when dialog sequence 1 ends, then moves to "WaitForEndOfGame"; empty means
	/// nothing to do.
	/// </summary>
	private string dialogueSeq;
	/// <summary>
	/// Seconds spent in the current dialogueSeq state, counted in 0.2 s steps.
	/// </summary>
	private float seqTime;
	private float fadeOut;
	private string prevSeq = string.Empty;

	protected override void InitPlayers()
	{
		if (MyLocalPlayer.inst != null)
			teams[0].playerInfo = CreateLoclaPlayerInfo();
		else
			teams[0].playerInfo = CreatePlayerBySO(localPlayer);
			// Outside the else, so the enemy is built from lvlEnemy whether or not
			// MyLocalPlayer.inst exists.
			PlayerInfo eInfo = CreatePlayerBySO(lvlEnemy);
			// If both teams share a primary colour, the enemy's primary and secondary are swapped
			// so the teams look different.
			if (eInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum)
			{
				int tmp = eInfo.primaryColorNum;
				eInfo.primaryColorNum = eInfo.secondaryColorNum;
				eInfo.secondaryColorNum = tmp;
			}
			teams[1].playerInfo = eInfo;

		for (int i = 0; i < teams.Length; i++)
		{
			teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
			teams[i].flagTexture = teams[i].playerInfo.flagTexture;
		}

	}

	protected override void InitArmies()
	{
		var localArmy = GetLocalArmy(unitsSets);
		teams[0].army = localArmy;
		PopulateUnitPool(localArmy);

		teams[1].army = enemyUnits;
		PopulateUnitPool(enemyUnits);

		for (int i = 0; i < teams.Length; i++)
		{
			// towersSets is indexed by team, so it needs at least teams.Length entries.
			teams[i].tower = InstTower(i, towersSets[i]);
		}
	}

	public override void GameOver(int result)
	{

		for (int i = 0; i < teams.Length; i++)
		{
			teams[i].Disable();
		}

		// A negative result ends the game at once; any other result first checks the collectable
		// count.
		if (result >= 0)
        {
            if (collectedCollectables >= collectablesToWin)
            {
                GameOverAfterDialogue(result);
            }
            else
            {
                // Too few collectables: the win is held back, and the end of sequence 2 later
                // calls GameOverAfterDialogue(-1).
                InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);
            }
        }
        else
        {
            base.GameOver(result);
        }
	}

	void GameOverAfterDialogue(int result)
	{
		base.GameOver(result);

		// Progress and the chest are granted only for a positive result, and only when a local
		// player exists.
		if (result > 0f)
		{
			if (MyLocalPlayer.inst != null)
			{
				if (MyLocalPlayer.inst.UpdateProgress(0, 10))
                {
					if (SparksNet.inst != null)
						SparksNet.inst.myPlayer.AddChest(0);
                }
			}
		}
	}

	public override void Restart()
	{
		base.Restart();
		foreach (var wtow in lvlObjs.watchTowers)
		{
			wtow.Init();
		}

		dialogueSeq = string.Empty;
        collectedCollectables = 0;
        collDisp.SetValue(collectedCollectables, collectablesToWin);
        InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);

		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);

        ai.Init(enemyTeam, myTeam);
        // The AI stays idle until dialog sequence 1 ends and SlowUpdate enables it.
        ai.DisableBehaviour();

        foreach (var col in Collectables)
        {
            col.Init();
        }
	}

	protected override void TeamsInit()
	{
		for (int t = 0; t < teams.Length; t++)
		{
			// Collectors are paired with teams by index and given their team before base.TeamsInit
			// runs.
			teams[t].coinsCollector = coinsCollectors[t];
			teams[t].coinsCollector.team = teams[t];
			teams[t].coinsCollector.Init(coinsSet);
		}

		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		base.TeamsInit();
	}

	public override void TowerDestroyed(BaseTower tower)
	{
		base.TowerDestroyed(tower);
	}

	public override void AllPlayersReady()
	{
		base.AllPlayersReady();

        collectedCollectables = 0;
        collDisp.SetValue(collectedCollectables, collectablesToWin);

		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);

        ai.Init(enemyTeam, myTeam);
        ai.DisableBehaviour();

        foreach (var col in Collectables)
        {
            col.Init();
        }
	}

	void OnDialogLineShowed(int seq, int line)
	{
	}

	void OnDialogSequenceEnd(int seq)
	{
		switch (seq)
		{
			case 0:
				break;
            case 1:
                dialogueSeq = "Init";
                break;
            case 2:
                GameOverAfterDialogue(-1);
                break;
            default:
                break;
		}
	}

	/// <summary>
	/// Called every 0.2 s of real time by SlowUpdateCoroutine.
	/// </summary>
	void SlowUpdate()
	{
		switch (dialogueSeq)
		{
			case "Init":
				ai.EnableBehaviour();
                dialogueSeq = "WaitForEndOfGame";
				break;
			case "WaitForEndOfGame":
				break;
		}
		seqTime += 0.2f;

		// seqTime has already been incremented, so on a state change it drops back to 0 and counts
		// from there.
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
			yield return new WaitForSecondsRealtime(0.2f);
		}
	}

    public void CollectableCollected(GrassCollectCtrl collectable)
    {
        // The slot comes from the count before it is incremented, so the first collectable gets
        // slot 0, the second slot 1.
        var pos = myTeam.tower.GetCoinPos(collectedCollectables);
        collectedCollectables++;
        collDisp.SetValue(collectedCollectables, collectablesToWin);

        collectable.MoveGrass(pos);
    }

	protected override void Init()
	{
		base.Init();

		foreach (var wtow in lvlObjs.watchTowers)
		{
			wtow.Init();
		}
		dialogueSeq = string.Empty;

		StartCoroutine(SlowUpdateCoroutine());

		// These handlers drive the state machine, and OnDestroy removes them.
		InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
		InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;

		parsedDialog = DialogXMLParser.Load(dialogFile);
		
        // Sequence 0 goes to the poster, not to the in-game dialog window, so it does not reach
        // OnDialogSequenceEnd.
        poster.ShowPoster(parsedDialog.sequences[0]);

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
	}

	

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
		{
			InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
			InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
		}
	}
}
