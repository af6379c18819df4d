/*
 * Runs a level where the local team fights an AI team that a boss boar later joins. Winning needs
 * both the enemy tower destroyed and the boss killed, in either order, while losing the own tower
 * ends the game at once. A 0.2 s real-time loop moves through stages: "Init" enables the AI, and
 * "WaitTowerDmg" wakes the boss once the enemy tower falls below three quarters of its health. A
 * non-negative GameOver shows dialog sequence 1 and finishes the game when it ends.
 */
using System.Collections;
using UnityEngine;

public class Lvl7Controller : BaseGameController {

	public LocalPlayerSO lvlEnemy;
	public UnitData[] towersSets;
	public UnitData[] unitsSets;
	public UnitData[] enemyUnits;

	public CoinsCollector[] coinsCollectors;
	public CoinsSettings coinsSet;

	public string dialogFile;

	public BaseAI ai;
	public OrkGiantUnitSettings bossSet;
	public BossBoarCtrl bossBoar;

	// private -----------------------------------------------------------------

	private DialogXMLParser parsedDialog;

	private int gameResult;

	private string prevSeq = string.Empty;
	private string dialogueSeq;

	private float seqTime;

	/// <summary>
	/// Reset in Init and Restart; CheckWinState needs both set.
	/// </summary>
	bool towerDestroyed;
	bool bossKilled;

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
			teams[i].tower = InstTower(i, towersSets[i]);
		}
	}

	/// <summary>
	/// Teams are disabled first; a non-negative result waits for dialog sequence 1 to end.
	/// </summary>
	public override void GameOver(int result) {
		for (int i = 0; i < teams.Length; i++) {
			teams[i].Disable();
		}

		gameResult = result;

		if (result >= 0) {
			InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
		} else {
			base.GameOver(result);
		}
	}

	private void GameOverAfterDialogue(int result) {
		base.GameOver(result);
		if (result > 0 && MyLocalPlayer.inst != null) {
			bool isChestUpdated = MyLocalPlayer.inst.UpdateProgress(0, 6);

			if (SparksNet.inst != null && isChestUpdated) {
				SparksNet.inst.myPlayer.AddChest(0);
			}
		}
	}

	public override void Restart() {
		base.Restart();

		foreach (WatchTowerCtrl wt in lvlObjs.watchTowers) {
			wt.Init();
		}
		dialogueSeq = string.Empty;

		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();

		// Settings and team must be set before Init, which prepares the boss.
		bossBoar.settings = bossSet;
		bossBoar.team = enemyTeam;
		bossBoar.Init();

		towerDestroyed = false;
		bossKilled = false;
		// Registers the boss as an enemy-team unit.
		enemyTeam.units.Add(bossBoar);

	}

	protected override void TeamsInit() {
		for (int i = 0; i < teams.Length; i++) {
			teams[i].coinsCollector = coinsCollectors[i];
			teams[i].coinsCollector.team = teams[i];
			teams[i].coinsCollector.Init(coinsSet);
		}
		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		base.TeamsInit();
	}

	/// <summary>
	/// Called from both events, so whichever comes second ends the game.
	/// </summary>
	void CheckWinState() {
		if (bossKilled && towerDestroyed) {
			GameOver(1);
		}
	}

	public void BoosKilled() {
		bossKilled = true;
		CheckWinState();
	}

	/// <summary>
	/// Losing the enemy tower stops enemy spawning and points the enemy team at the boss before
	/// checking for a win.
	/// </summary>
	public override void TowerDestroyed(BaseTower tower) {
		if (tower.team == myTeam) {
			GameOver(-1);
		} else {
			towerDestroyed = true;
			ai.DisableSpawner();
			enemyTeam.SetTarget(bossBoar.transform);
			CheckWinState();
		}
	}

	public override void AllPlayersReady() {
		base.AllPlayersReady();

		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();

		enemyTeam.units.Add(bossBoar);
	}

	private void OnDialogSequenceEnd(int seq) {
		switch (seq) {
		case 0:
			dialogueSeq = "Init";
			break;
		case 1:
			GameOverAfterDialogue(gameResult);
			break;
		}
	}

	private void SlowUpdate() {
		switch (dialogueSeq) {
		case "Init":
			ai.EnableBehaviour();
			dialogueSeq = "WaitTowerDmg";
			break;
		case "WaitTowerDmg":
			// Checked on every tick until the ratio drops below 0.75.
			if (enemyTeam.tower.actHealth / enemyTeam.tower.settings.health < 0.75f) {
				// The stage moves on immediately, so the boss is woken only once.
				bossBoar.EnableleUnit();
				dialogueSeq = "WaitForEndOfGame";
			}
			break;
		case "WaitForEndOfGame":
			break;
		}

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
		dialogueSeq = string.Empty;

		StartCoroutine(SlowUpdateCoroutine());

		// The boss is set up dormant at level start as well as on Restart.
		bossBoar.settings = bossSet;
		bossBoar.team = enemyTeam;
		bossBoar.Init();

		towerDestroyed = false;
		bossKilled = false;

		InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;

		parsedDialog = DialogXMLParser.Load(dialogFile);

		CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null) {
			InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
		}
	}
}
