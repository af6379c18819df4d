/*
 * Runs a level where the local team fights an AI team while collecting grass, and the grass count
 * decides the ending. Init loads the dialog, subscribes to dialog events and starts a 0.2 s
 * real-time loop; Restart and AllPlayersReady reset the grass count and fade, then show intro
 * sequence 0. When the intro ends, dialogueSeq becomes "Init" and the next SlowUpdate enables the
 * AI. A non-negative GameOver shows sequence 1 with enough grass or sequence 2 otherwise, and the
 * real game over waits for that sequence to end, with the first line of sequence 1 starting a fade
 * to black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Lvl6Controller : BaseGameController {

	public LocalPlayerSO lvlEnemy;
	public UnitData[] towersSets;
	public UnitData[] unitsSets;
	public UnitData[] enemyUnits;

	public CoinsCollector[] coinsCollectors;
	public CoinsSettings coinsSet;

	public string dialogFile;
	public Image fadeoutImage;
	public float fadeoutSpeed;
	public CollectableDisp collDisp;
	public int grassToWin;
	public GrassCollectCtrl[] grasses;

	public BaseAI ai;

	// private -----------------------------------------------------------------

	private DialogXMLParser parsedDialog;
	/// <summary>
	/// Also used as the slot index for the tower coin position of the next grass.
	/// </summary>
	private int collectedGrass;

	/// <summary>
	/// Kept so the result survives until the ending dialog finishes.
	/// </summary>
	private int gameResult;

	/// <summary>
	/// prevSeq and seqTime measure time spent in the current stage.
	/// </summary>
	private string prevSeq = string.Empty;
	private string dialogueSeq;

	private float seqTime;
	/// <summary>
	/// Fade progress from 0 to 1; Update animates only below 1, so 1 means idle.
	/// </summary>
	private float fadeOut;

	protected override void InitPlayers() {
		if (MyLocalPlayer.inst != null) {
			teams[0].playerInfo = CreateLoclaPlayerInfo();
		} else {
			teams[0].playerInfo = CreatePlayerBySO(localPlayer);
		}
		PlayerInfo enemyInfo = CreatePlayerBySO(lvlEnemy);
		// On a clash the enemy swaps its colours; both primary 3 with enemy secondary 5 gives the
		// enemy primary 5.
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
	/// Teams are disabled in every case; a non-negative result defers base GameOver to the end of
	/// the dialog, a negative one ends at once.
	/// </summary>
	public override void GameOver(int result) {
		for (int i = 0; i < teams.Length; i++) {
			teams[i].Disable();
		}

		gameResult = result;

		if (result >= 0) {
			// With grassToWin 5 and 4 collected, sequence 2 plays and ends as a loss.
			if (collectedGrass >= grassToWin) {
				InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[1], 1);
			} else {
				InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[2], 2);
			}
		} else {
			base.GameOver(result);
		}
	}

	/// <summary>
	/// Progress is updated only for a positive result with a local profile, and a chest is added
	/// only when UpdateProgress returns true.
	/// </summary>
	private void GameOverAfterDialogue(int result) {
		base.GameOver(result);
		if (result > 0 && MyLocalPlayer.inst != null) {
			bool isChestUpdated = MyLocalPlayer.inst.UpdateProgress(0, 5);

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
		// An empty stage leaves SlowUpdate idle until the intro ends.
		dialogueSeq = string.Empty;

		collectedGrass = 0;
		collDisp.SetValue(collectedGrass, grassToWin);
		ResetFadeOut();
		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
		ai.Init(enemyTeam, myTeam);
		// The AI is set up but held disabled until the intro ends.
		ai.DisableBehaviour();

		foreach (GrassCollectCtrl grass in grasses) {
			grass.Init();
		}
	}

	protected override void TeamsInit() {
		for (int i = 0; i < teams.Length; i++) {
			teams[i].coinsCollector = coinsCollectors[i];
			teams[i].coinsCollector.team = teams[i];
			teams[i].coinsCollector.Init(coinsSet);
		}
		// Spawners start before base.TeamsInit runs.
		myTeam.coinsCollector.StartSpawner();
		enemyTeam.coinsCollector.StartSpawner();

		base.TeamsInit();
	}

	public override void TowerDestroyed(BaseTower tower) {
		base.TowerDestroyed(tower);
	}

	public override void AllPlayersReady() {
		base.AllPlayersReady();

		collectedGrass = 0;
		collDisp.SetValue(collectedGrass, grassToWin);
		ResetFadeOut();

		InGameUI.inst.dialogWindow.ShowDialog(parsedDialog.sequences[0], 0);

		ai.Init(enemyTeam, myTeam);
		ai.DisableBehaviour();

		foreach (GrassCollectCtrl grass in grasses) {
			grass.Init();
		}
	}

	/// <summary>
	/// Only the first line of sequence 1 reacts, starting the fade.
	/// </summary>
	private void OnDialogLineShowed(int seq, int line) {
		switch (seq) {
		case 1:
			switch (line) {
			case 0:
				StartFadeOut();
				break;
			}
			break;
		}
	}

	private void OnDialogSequenceEnd(int seq) {
		switch (seq) {
		case 0:
			dialogueSeq = "Init";
			break;
		case 1:
			GameOverAfterDialogue(gameResult);
			break;
		case 2:
			// Sequence 2 always finishes as a loss, whatever gameResult held.
			GameOverAfterDialogue(-1);
			break;
		}
	}

	private void SlowUpdate() {
		switch (dialogueSeq) {
		case "Init":
			ai.EnableBehaviour();
			// "Init" runs once and then moves to the waiting stage.
			dialogueSeq = "WaitForEndOfGame";
			break;
		case "WaitForEndOfGame":
			break;
		}

		// Adds 0.2 per tick and resets to 0 on the tick where the stage changes.
		seqTime += 0.2f;
		if (prevSeq != dialogueSeq) {
			seqTime = 0;
		}
		prevSeq = dialogueSeq;
	}

	private IEnumerator SlowUpdateCoroutine() {
		while (true) {
			SlowUpdate();
			// Real-time wait, so the loop keeps running when timeScale is 0.
			yield return new WaitForSecondsRealtime(0.2f);
		}
	}

	public void CollectableCollected(GrassCollectCtrl grass) {
		// The slot is read before incrementing, so the first grass goes to slot 0.
		var tPos = myTeam.tower.GetCoinPos(collectedGrass);
		collectedGrass++;
		collDisp.SetValue(collectedGrass, grassToWin);
		grass.MoveGrass(tPos);
	}

	private void ResetFadeOut() {
		fadeOut = 1;
		fadeoutImage.gameObject.SetActive(false);
		fadeoutImage.color = Const.COL_CLEARB;
	}

	private void StartFadeOut() {
		fadeOut = 0;
		fadeoutImage.gameObject.SetActive(true);
		fadeoutImage.color = Const.COL_CLEARB;
	}

	private void Update() {
		if (fadeOut < 1f) {
			// Unscaled time lets the fade run while paused; fadeoutSpeed 0.5 takes 2 s.
			fadeOut = Mathf.MoveTowards(fadeOut, 1f, Time.unscaledDeltaTime * fadeoutSpeed);
			fadeoutImage.color = Color.Lerp(Const.COL_CLEARB, Const.COL_BLACK, fadeOut);
		}
	}

	protected override void Init() {
		base.Init();

		ResetFadeOut();
		foreach (WatchTowerCtrl wt in lvlObjs.watchTowers) {
			wt.Init();
		}
		dialogueSeq = string.Empty;

		StartCoroutine(SlowUpdateCoroutine());
		// Unsubscribed in OnDestroy.
		InGameUI.inst.dialogWindow.onDialogSequenceEnd += OnDialogSequenceEnd;
		InGameUI.inst.dialogWindow.onDialogLineShowed += OnDialogLineShowed;

		// Restart and AllPlayersReady index these sequences, so this load must happen first.
		parsedDialog = DialogXMLParser.Load(dialogFile);

		CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (InGameUI.inst != null && InGameUI.inst.dialogWindow != null) {
			InGameUI.inst.dialogWindow.onDialogSequenceEnd -= OnDialogSequenceEnd;
			InGameUI.inst.dialogWindow.onDialogLineShowed -= OnDialogLineShowed;
		}
	}
}
