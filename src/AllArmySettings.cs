/*
 * Holds a table of races, each listing unit presets with per-level settings, and resolves a unit
 * key plus a level to the matching BaseSettings. It then wraps the result into UnitData, either as
 * a default record or from a serialized record. Every lookup scans all races and units in order
 * and matches on the unitKey of each preset's first level.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AllArmy", menuName = "Settings/AllArmy")]
public class AllArmySettings : ScriptableObject
{
	[System.Serializable]
	public class UnitPresets
	{
		public string key;
		public UnitQuality quality;
		public BaseSettings[] lvl;
	}

	[System.Serializable]
	public class UnitRaces
	{
		public string key;
		public UnitPresets[] units;
	}

	/// <summary>
	/// Set by OnEnable, so it refers to whichever instance was enabled last.
	/// </summary>
	public static AllArmySettings inst;

	public UnitRaces[] races;

	private void OnEnable()
	{
		inst = this;
	}

	public UnitRaces GetRace(int num)
	{
		return races[num];
	}

	public UnitRaces GetRace(string key)
	{
		foreach (var race in races)
		{
			if (race.key == key)
			{
				return race;
			}
		}

		return null;
	}

	public int GetMaxLvl(string key)
	{
		foreach(var race in races)
		{
			foreach(var unit in race.units)
			{
				// Reads lvl[0], so a preset with an empty lvl array throws here.
				if(unit.lvl[0].unitKey == key)
				{
					// Gives the highest valid level index, so three levels return 2; an unknown
					// key also gives 0.
					return unit.lvl.Length - 1;
				}
			}
		}

		return 0;
	}

	public BaseSettings GetUnit(string key, int lvl)
	{
		foreach (var race in races)
		{
			foreach (var unit in race.units)
			{
				if (unit.lvl[0].unitKey == key)
				{
					BaseSettings retSet;

					// Out-of-range levels are clamped: with three levels, -1 picks index 0 and 5
					// picks index 2.
					if (lvl < 0)
					{
						retSet = unit.lvl[0];
					}
					else if (lvl < unit.lvl.Length)
					{
						retSet = unit.lvl[lvl];
					}
					else
					{
						retSet = unit.lvl[unit.lvl.Length - 1];
					}

					return retSet;
				}
			}
		}

		return null;
	}

	public float GetUnitPower(string key, int lvl)
	{
		var un = GetUnit(key, lvl);

		if(un)
		{
			return un.power;
		}

		return 0;
	}

	public UnitData GetDefaultUnit(string key)
	{
		var defUnit = GetUnit(key, 0);

		UnitData unitData = null;

		if (defUnit)
		{
			// Level -1 marks a default record even though its settings are those of level 0.
			unitData = new UnitData
			{
				settings = defUnit,
				lvl = -1,
				cardProgress = 0,
				bools = 0
			};
		}

		return unitData;
	}

	public UnitData GetUnitDataBySerData(UnitSerData serData)
	{
		var defUnit = GetUnit(serData.key, serData.lvl);

		UnitData unitData = null;

		if (defUnit)
		{
			unitData = new UnitData
			{
				settings = defUnit,
				lvl = serData.lvl,
				cardProgress = serData.progress,
				bools = serData.bools
			};
		}

		return unitData;
	}
}
