/*
 * Runs a two-team level against an AI opponent: it sets up the local player and the level enemy,
 * gives each team an army, a tower and a coin collector, and on game over shows a result poster
 * taken from a parsed dialog file. Init parses that dialog file and starts a coroutine that steps
 * a small string state machine every 0.2 unscaled seconds. Restart and AllPlayersReady set the
 * state to "Init" and leave the AI disabled. The next tick enables the AI and moves the state to
 * "WaitForEndOfGame".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lvl8Controller : BaseGameController {

	public LocalPlayerSO lvlEnemy;
	public UnitData[] towersSets;
	public UnitData[] unitsSets;
	public UnitData[] enemyUnits;

	public CoinsCollector[] coinsCollectors;
	public CoinsSettings coinsSet;

	public string dialogFile;

	public BaseAI ai;
	public PosterDialog poster;

	// private -----------------------------------------------------------------

	private DialogXMLParser parsedDialog;

	private string prevSeq = string.Empty;
	private string dialogueSeq;

	private float seqTime;

	protected override void InitPlayers() {
		if (MyLocalPlayer.inst != null) {
			teams[0].playerInfo = CreateLoclaPlayerInfo();
		} else {
			teams[0].playerInfo = CreatePlayerBySO(localPlayer);
		}
		PlayerInfo enemyInfo = CreatePlayerBySO(lvlEnemy);
		if (enemyInfo.primaryColorNum == teams[0].playerInfo.primaryColorNum) {
			int t = enemyInfo.primaryColorNum;
			enemyInfo.primaryColorNum = enemyInfo.secondaryColorNum;
			enemyInfo.secondaryColorNum = t;
		}
		teams[1].playerInfo = enemyInfo;

		for (int i = 0; i < teams.Length; i++) {
			teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
			teams[i].flagTexture = teams[i].playerInfo.flagTexture;
		}
	}

	protected override void InitArmies() {
		var localArmy = GetLocalArmy(unitsSets);
		teams[0].army = localArmy;
		PopulateUnitPool(localArmy);
		teams[1].army = enemyUnits;
		PopulateUnitPool(enemyUnits);

		for (int i = 0; i < teams.Length; ++i) {
			// towersSets is indexed per team, so it needs an entry for every team.
			teams[i].tower = InstTower(i, towersSets[i]);
		}
	}

	public override void GameOver(int result) {
		for (int i = 0; i < teams.Length; i++) {
			teams[i].Disable();
		}

		base.GameOver(result);
		InGameUI.inst.winLose.nextLvlBut.gameObject.SetActive(true);

		bool chestUpdated = false;
		if (MyLocalPlayer.inst != null) {
			// Without a local player, chestUpdated stays false and no chest is added below.
			chestUpdated = MyLocalPlayer.inst.UpdateProgress(0, 7);
		}

		// A positive result shows sequence 1 and any other result shows sequence 0, so the dialog
		// needs at least two sequences.
		if (result > 0) {
			poster.ShowPoster(parsedDialog.sequences[1]);

			if (SparksNet.inst != null && chestUpdated) {
				SparksNet.inst.myPlayer.AddChest(0);
			}
		} else {
			poster.ShowPoster(parsedDialog.sequences[0]);
		}
	}

	public override void Restart() {
		base.Restart();

		foreach (WatchTowerCtrl wt in lvlObjs.watchTowers) {
			wt.Init();
		}
		dialogueSeq = "Init";

		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();
	}

	protected override void TeamsInit() {
		for (int i = 0; i < teams.Length; i++) {
			teams[i].coinsCollector = coinsCollectors[i];
			teams[i].coinsCollector.team = teams[i];
			teams[i].coinsCollector.Init(coinsSet);
		}
		// The spawners start only after the loop has assigned and initialized every team's
		// collector.
		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		base.TeamsInit();
	}

	public override void TowerDestroyed(BaseTower tower) {
		base.TowerDestroyed(tower);
	}

	public override void AllPlayersReady() {
		base.AllPlayersReady();

		dialogueSeq = "Init";

		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();
	}

	private void OnDialogSequenceEnd(int seq) {
		switch (seq) {
		case 0:
			// Only the end of sequence 0 has an effect: it restarts the state machine, which
			// re-enables the AI.
			dialogueSeq = "Init";
			break;
		}
	}

	private void SlowUpdate() {
		switch (dialogueSeq) {
		case "Init":
			ai.EnableBehaviour();
			dialogueSeq = "WaitForEndOfGame";
			break;
		case "WaitForEndOfGame":
			break;
		}

		// The tick that enters a new state leaves seqTime at 0, and the next two ticks raise it to
		// 0.2 and 0.4.
		seqTime += 0.2f;
		if (prevSeq != dialogueSeq) {
			seqTime = 0;
		}
		prevSeq = dialogueSeq;
	}

	private IEnumerator SlowUpdateCoroutine() {
		while (true) {
			SlowUpdate();
			yield return new WaitForSecondsRealtime(0.2f);
		}
	}

	protected override void Init() {
		base.Init();
		foreach (WatchTowerCtrl wt in lvlObjs.watchTowers) {
			wt.Init();
		}
		// An empty state matches no case, so the AI stays idle until Restart or AllPlayersReady
		// sets "Init".
		dialogueSeq = string.Empty;

		StartCoroutine(SlowUpdateCoroutine());
		InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;

		parsedDialog = DialogXMLParser.Load(dialogFile);
		CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// The handler is removed only while the UI and its dialog window still exist.
		if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null) {
			InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
		}
	}
}
