/*
 * Stages a two-team level around an allied wizard unit. After dialog sequence 0, the wizard spawns
 * and walks toward the local tower, and a sensor triggers its jump and dialog sequence 1. Once the
 * wizard reports lockUnit, its movement is locked and the local team's first five spawners,
 * disabled at start, are switched back on. A coroutine ticking every 0.2 real seconds drives these
 * steps through the dialogueSeq string, while dialog end events enable the AI and finish the game.
 * If the wizard is alive when the match ends, base GameOver waits until sequence 2 has played.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lvl12Controller : BaseGameController
{
	public LocalPlayerSO lvlEnemy;
	public UnitData[] towersSets;
	public UnitData[] unitsSets;
	public UnitData[] enemyUnits;
	public CoinsCollector[] coinsCollectors;
	public CoinsSettings coinsSet;
	public string dialogFile;

	public UnitSettings wizardSettings;
	public Transform wizardInitPlace;
	public Sensor wizardJumpSensor;

	public BaseAI ai;

	private DialogXMLParser parsedDialog;
	private Lvl12Wizard wizard;

	private int gameResult;

	private string dialogueSeq;
	private float seqTime;
	private string prevSeq = string.Empty;

	protected override void InitPlayers()
	{
		if (MyLocalPlayer.inst != null)
			teams[0].playerInfo = CreateLoclaPlayerInfo();
		else
			teams[0].playerInfo = CreatePlayerBySO(localPlayer);
			// Only the line above belongs to the else, so the enemy info is built in both cases.
			PlayerInfo eInfo = CreatePlayerBySO(lvlEnemy);
			// Swaps the enemy's primary and secondary colors when its primary matches the local
			// player's.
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
		// With a living wizard the ending is deferred: sequence 2 is shown, and its end event
		// calls GameOverAfterDialogue with the stored result.
		if (wizard != null && wizard.actHealth > 0f)
		{
			InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);
		}
		else
		{
			GameOverAfterDialogue(gameResult);
		}
	}

	void GameOverAfterDialogue(int result)
	{
		base.GameOver(result);

		if (result > 0f)
		{
			if (MyLocalPlayer.inst != null)
			{
				// A chest is granted only when UpdateProgress returns true and the network
				// instance exists.
				if (MyLocalPlayer.inst.UpdateProgress(0, 11))
                {
					if (SparksNet.inst != null)
						SparksNet.inst.myPlayer.AddChest(0);
                }
			}
		}
	}

	void InitWizard()
	{
		// The cast throws if wizardSettings spawns anything other than a Lvl12Wizard.
		wizard = (Lvl12Wizard)myTeam.spawner.InstSpawnLocal(wizardSettings);
		wizard.transform.position = wizardInitPlace.position;
		wizard.SetMoveTarget(myTeam.tower.transform);
		// WizardDead runs when the wizard dies and ends the match with -1.
		wizard.OnDeadEvtReg(WizardDead);
	}

	void WizardDead(IDamagable damagable)
	{
		// Clearing wizard first makes GameOver skip the closing dialog. The WaitForEndOfGame state
		// stops SlowUpdate from reading the now-null wizard.
		wizard = null;
		dialogueSeq = "WaitForEndOfGame";
		GameOver(-1);
	}

	public override void Restart()
	{
		base.Restart();
		foreach (var wtow in lvlObjs.watchTowers)
		{
			wtow.Init();
		}
		dialogueSeq = string.Empty;

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();


		// The first five local spawners stay off until the wizard is locked, so spawners needs at
		// least five entries.
		for (int i = 0; i < 5; i++)
		{
			myTeam.spawner.spawners[i].DisableSpawner(true);
		}

		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();
	}

	protected override void TeamsInit()
	{
		for (int t = 0; t < teams.Length; t++)
		{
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

        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);

		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

		for (int i = 0; i < 5; i++)
		{
			myTeam.spawner.spawners[i].DisableSpawner(true);
		}

		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();
	}

	void OnDialogLineShowed(int seq, int line)
	{
	}

	void OnDialogSequenceEnd(int seq)
	{
		// Sequence 0 spawns the wizard and starts the state machine, sequence 1 turns the AI on,
		// and sequence 2 completes a deferred game over.
		switch (seq)
		{
			case 0:
				InitWizard();
				CameraController.inst.ShowPosition(Const.V2_ZERO, 10f);
				dialogueSeq = "Init";
				break;
			case 1:
				ai.EnableBehaviour();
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
				// Init moves straight on, so the sensor is first polled on the following tick, 0.2
				// s later.
				dialogueSeq = "WaitWizardJump";
				break;
			case "WaitWizardJump":
				// Tests the wizard's current position against the sensor each tick. The jump and
				// sequence 1 fire once, because the state then changes.
				if (wizardJumpSensor.IsPointOverlapped(wizard.transform.position))
				{
					wizard.JumpWizard();
					InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
					dialogueSeq = "WaitWizardLock";
				}
				break;
			case "WaitWizardLock":
				// When lockUnit is set, movement is locked and the five spawners disabled in
				// Restart or AllPlayersReady are re-enabled.
				if (wizard.lockUnit)
				{
					wizard.LockMovements();
					for (int i = 0; i < 5; i++)
					{
						myTeam.spawner.spawners[i].DisableSpawner(false);
					}
					dialogueSeq = "WaitForEndOfGame";
				}
				break;
			case "WaitForEndOfGame":
				break;
		}
		// seqTime counts seconds in the current state: a tick that changes state resets it to 0,
		// and later ticks add 0.2 each.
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
			yield return new WaitForSecondsRealtime(0.2f);
		}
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

		InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
		InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;

		parsedDialog = DialogXMLParser.Load(dialogFile);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Guards against the UI instance or its dialog window being gone before this controller is
		// destroyed.
		if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null)
		{
			InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
			InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
		}
	}
}
