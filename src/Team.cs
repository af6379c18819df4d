/*
 * Holds one side's match state: energy, army slots, live units, tower, spawner, UI links and
 * collected coins. Init resets the team and then wires itself into the tower UI, spawner, spawner
 * buttons, tower and catapult button in that order, making the tower the default target. Units
 * enter and leave through AddUnit and RemoveUnit, which raise unitsUpdated so listeners see each
 * change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Team
{
	public int teamNum;
	public Color color = Color.white;
	public float energy;
	public float actMaxEnergy;
	public int flagTexture;

	public UnitData[] army = new UnitData[5];
	public List<UnitController> units = new List<UnitController>();

	public UnitSpawner spawner;
	public TeamSettings settings;
	public BaseTower tower;
	public UnitSpawnerUI spawnerUI;
	public PlayerTowerUI towerUI;
	public CatapultBut catapultBut;
	public PlayerInfo playerInfo;
	public CoinsCollector coinsCollector;

	public Action<Team> unitsUpdated;

	public int collectedCoinsValue;
	int collectedCoins;//to check for the first

	Transform target;

	public void CoinCollected(CoinCtrl coin)
	{
		collectedCoinsValue += coin.value;
		collectedCoins++;

		// The first coin stays visible after flying to the tower, while later coins are hidden
		// when they arrive. The callbacks read collectedCoins on arrival, so the tower's coin sign
		// shows the count at that moment.
		if (collectedCoins == 1)
			coin.MoveCoin(tower.GetCoinPos(collectedCoins), () => { tower.UpdateCoinSign(collectedCoins); });
		else
			coin.MoveCoin(tower.GetCoinPos(collectedCoins), () => { coin.gameObject.SetActive(false); tower.UpdateCoinSign(collectedCoins); });
	}

	public void SetTarget(Transform targ)
	{
		target = targ;
	}

	public Transform GetTarget()
	{
		return target;
	}

	public void ApplyCollectedCoins()
	{
		if (MyResources.inst != null)
			MyResources.inst.AddResource(MyResources.ResourceType.Gold, collectedCoinsValue);
	}

	public void AddUnit(UnitController unit)
	{
		units.Add(unit);
		if (unitsUpdated != null)
			unitsUpdated(this);
	}

	public void RemoveUnit(UnitController unit)
	{
		units.Remove(unit);
		if (unitsUpdated != null)
			unitsUpdated(this);
	}

	public bool SpendEnergy(float val)
	{
		// Deducts only when the whole amount is available. Otherwise energy is unchanged and the
		// battery UI signals the shortfall.
		if (energy >= val)
		{
			energy -= val;
			return true;
		}
		else
		{
			if (spawnerUI != null)
				spawnerUI.battery.BatteryDecline();
			return false;
		}
	}

	public void AddEnergy(float val)
	{
		energy = Mathf.Clamp(energy + val, 0, settings.energy);
	}

	public void Init()
	{
		DeInit();

		energy = 0;
		actMaxEnergy = settings.energy;

		if (towerUI != null)
		{
			towerUI.team = this;
			towerUI.Init();
		}

		spawner.team = this;
		spawner.Init();

		if (spawnerUI != null)
		{
			spawnerUI.SetTeam(this);

			for (int a = 0; a < spawnerUI.spawnerUIs.Length; a++)
			{
				// Hides buttons that lie past the army's length or whose slot is empty or has no
				// settings.
				if (a < army.Length && army[a] != null && army[a].settings != null)
				{
					spawnerUI.spawnerUIs[a].gameObject.SetActive(true);
					spawnerUI.spawnerUIs[a].Init(army[a], spawner.spawners[a], this);
				}
				else
				{
					spawnerUI.spawnerUIs[a].gameObject.SetActive(false);
				}
			}
		}

		collectedCoins = 0;
		collectedCoinsValue = 0;
		tower.team = this;
		tower.Init();

		SetTarget(tower.transform);

		if (catapultBut != null)
			catapultBut.SetTeam(this);
	}

	public void UnitsNetDisable()
	{

	}

	public void Disable()
	{
		if (units.Count > 0)
		{
			for (int a = 0; a < units.Count; a++)
				units[a].DisableUnit();
		}

		if (coinsCollector != null)
			coinsCollector.StopSpawner();
	}

	public void DeInit()
	{
		if (units.Count > 0)
		{
			// Iterates over a copy so the loop is unaffected if a unit's DeInit changes the list.
			// Listeners are notified even when there were no units.
			var unitsTemp = new List<UnitController>(units);
			for (int a = 0; a < unitsTemp.Count; a++)
				unitsTemp[a].DeInit();

			units.Clear();
		}

		if (unitsUpdated != null)
			unitsUpdated(this);
	}
}

public class TeamResult
{
	public float armyPower;
	public int winResult;
}
