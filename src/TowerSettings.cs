using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TowerSet", menuName = "Settings/TowerSet")]
public class TowerSettings : BaseSettings
{
	public float energyIncome;
	public float health;
	public float armor;

	[Header("Visual Effects")]
	public GameObject spawnFlashEffect;
	public GameObject coinCountText;

	#region Scribes
	List<Action> subscribes;

	/// <summary>
	/// Indices below 7 are returned unchanged; from 7 up they read addParamsData shifted by 7, so 9
	/// returns addParamsData[2].
	/// </summary>
	public virtual int GetParamDataNum(int num)
	{
		int reltiveNum = num;

		if (num >= 7)
		{
			reltiveNum = addParamsData[num - 7];
		}
		return reltiveNum;
	}

	/// <summary>
	/// Index 0 gives health and 1 gives armor, each with one decimal; any other index gives an
	/// empty string.
	/// </summary>
	public virtual string GetDispParamStr(int num)
	{
		switch (num)
		{
			case 0:
				return health.ToString("F1");
			case 1:
				return armor.ToString("F1");
			default:
				return string.Empty;
		}
	}

	public virtual float GetDispParam(int num)
	{
		switch (num)
		{
			case 0:
				return health;
			case 1:
				return armor;
			default:
				// -1 marks an index with no value.
				return -1;
		}
	}
	#endregion

	private void OnEnable()
	{
		// Recreated empty on every enable, so earlier callbacks are dropped.
		subscribes = new List<Action>();
	}

	/// <summary>
	/// Runs callbacks in the order added; net true skips the TestSettingsSynch send.
	/// </summary>
	public void Apply(bool net = false)
	{
		if (subscribes.Count > 0)
		{
			foreach (Action subscrible in subscribes)
			{
				subscrible();
			}
		}
		if (!net && TestSettingsSynch.inst != null)
		{
			TestSettingsSynch.inst.SendT(this);
		}
	}

	public void Subscribe(Action callback)
	{
		subscribes.Add(callback);
	}

	public void Unscribe(Action callback)
	{
		// Removes only the first matching entry.
		subscribes.Remove(callback);
	}

}
