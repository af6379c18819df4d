/*
 * Keeps a tower's health and armor, applies damage and healing, and handles its death, mirroring
 * health to other peers over the network. In networked play only the peer whose own team owns the
 * tower changes health through Damage or TakeHeal. That peer then sends the new absolute health,
 * and other peers apply it in ReceiveEvent without recomputing armor. Init must run before combat
 * to register the network object, reset health and activate the object, while Start subscribes to
 * settings so later edits rescale current health. Death fires registered listeners once, reports
 * to the game controller and deactivates the object.
 */
using System;

using UnityEngine;
using MessagePack;
using TMPro;

//Towers
public class BaseTower : MonoBehaviour, IDamagable
{
	/// <summary>
	/// Payload for both the damage event (index 1) and the heal event (index 2); it carries the
	/// absolute health after the change rather than the amount, so a receiver just overwrites its
	/// own value.
	/// </summary>
	[MessagePackObject(false)]
	public class DamageEvtClass
	{
		[Key("0")]
		public float actHealth;
	}

	public string netId;
	public Team team;
	public TowerSettings settings;
	public PerlinNoisedObj dmgNoiseObj;
	public float dmgNoiseTime;

	public Vector2 coinsPlace;
	public Vector2 coinOffset;

	public TextMeshPro coinCountSign;

	public int catapultType;
	public Catapult catapult;
	public float actHealth;
	public float actArmor;
	public bool  destroyed;

	public bool canBeDamagedDistantly;

	public Animator spawnFlashEffect;

	/// <summary>
	/// Listeners for this tower's death; OnDeadEvtReg keeps each delegate at most once and
	/// CallDeathEvt empties the list after firing.
	/// </summary>
	private Action<IDamagable> deathEvt;

	public Vector2 GetCoinPos(int num)
	{
		// The offset is scaled by the tower's world scale, e.g. place (1,2) plus offset (0,1) at
		// scale (2,2) lands 2 right and 6 up from the tower.
		return  (Vector2)transform.position + Vector2.Scale(coinsPlace + coinOffset, transform.lossyScale);
	}

	public bool IsRepairable()
	{
		return false;
	}

	public virtual float GetActHealthPercent() {
		return actHealth / settings.health;
	}

	public bool IsActive()
	{
		return !destroyed;
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public Team GetTeam()
	{
		return team;
	}

	public T GetComp<T>()
	{
		return GetComponent<T>();
	}

	protected virtual void Damaged(float damage)
	{ }

	public virtual void Damage(float damage)
	{
		if (team != BaseGameController.inst.myTeam && SparksNet.rt != null)
			return;
		if (dmgNoiseObj != null)
			dmgNoiseObj.Noise(dmgNoiseTime);
		// Armor is subtracted flatly, e.g. 10 damage against 3 armor removes 7 health; a hit at or
		// below armor changes nothing beyond the noise effect.
		damage -= actArmor;
		if (damage > 0)
		{
			actHealth = Mathf.Clamp(actHealth - damage, 0, settings.health);
			team.towerUI.UpdateTowerHealth(actHealth, settings.health);
			Damaged(damage);
			// Broadcast only when Init has registered a network object.
			if (netObj != null)
				DamageEvtSend(actHealth);

			if (actHealth <= 0)
			{
				Die();
			}
		}
	}

	void DamageEvtSend(float actHp)
	{
		DamageEvtClass atackData = new DamageEvtClass();
		atackData.actHealth = actHp;
		byte[] buf = MessagePackSerializer.Serialize(atackData);

		netObj.SendEvent(1, buf, false);
	}
	void DamageEvt(DamageEvtClass dmgData)
	{
		if (!destroyed)
		{
			// The amount is rebuilt from the difference, e.g. local 100 and received 70 gives
			// Damaged(30), so subclasses still play their effects.
			float damage = actHealth - dmgData.actHealth;

			actHealth = Mathf.Clamp(dmgData.actHealth, 0, settings.health);
			team.towerUI.UpdateTowerHealth(actHealth, settings.health);
			Damaged(damage);
			if (actHealth <= 0)
			{
				Die();
			}
		}
	}

	/// <summary>
	/// Quarters the hit before armor applies, e.g. 40 becomes 10, then 7 against 3 armor.
	/// </summary>
	public void TrueDamage(float damage) { Damage(damage * 0.25f); }

	public virtual void TakeHeal(float value)
	{
		if (team != BaseGameController.inst.myTeam && SparksNet.rt != null)
			return;
		if (!destroyed)
		{
			actHealth = Mathf.Clamp(actHealth + value, 0, settings.health);
			team.towerUI.UpdateTowerHealth(actHealth, settings.health);
			if (netObj != null)
				TakeHealEvtSend(actHealth);
		}
	}

	void TakeHealEvtSend(float actHp)
	{
		DamageEvtClass atackData = new DamageEvtClass();
		atackData.actHealth = actHp;
		byte[] buf = MessagePackSerializer.Serialize(atackData);

		netObj.SendEvent(2, buf, false);
	}
	void TakeHealEvt(DamageEvtClass dmgData)
	{
		if (!destroyed)
		{
			actHealth = Mathf.Clamp(dmgData.actHealth, 0, settings.health);
			team.towerUI.UpdateTowerHealth(actHealth, settings.health);
		}
	}

	public void UpdateHealth()
	{
		team.towerUI.UpdateTowerHealth(actHealth, settings.health);
		if (actHealth <= 0)
		{
			Die();
		}
	}

	public void OnDeadEvtReg(Action<IDamagable> act)
	{
		if (deathEvt != null)
		{
			Delegate[] invlst = deathEvt.GetInvocationList();
			for (int i = 0; i < invlst.Length; i++)
				if (invlst[i] == (Delegate)act)
				{
					return;
				}
		}
		// The check above uses delegate equality, so the same method on the same target is never
		// added twice.
		deathEvt += act;
	}

	public void OnDeadEvtUnReg(Action<IDamagable> act) { deathEvt -= act; }

	protected void CallDeathEvt()
	{
		if (deathEvt != null)
		{
			deathEvt.Invoke(this);
			// Cleared so listeners run once per death; they must register again after the tower is
			// reinitialized.
			deathEvt = null;
		}
	}

	public virtual void Die()
	{
		// Listeners and the controller run before destroyed is set, so they still see the tower as
		// active.
		CallDeathEvt();
		BaseGameController.inst.TowerDestroyed(this);
		destroyed = true;
		gameObject.SetActive(false   );
	}

	public virtual void Init()
	{
		if (SparksNet.rt != null && netObj == null)
		{
			netObj = SparksNet.rt.defaultSpawner.ReRegisterKnownObj(gameObject, netId);
			netObj.EventReceivedEvt += ReceiveEvent;
		}
		gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.tower);
		if (catapult != null)
		{
			catapult.team = team;
			catapult.Init();
		}

		actHealth = settings.health;
		team.towerUI.UpdateTowerHealth(actHealth, settings.health);
		actArmor = settings.armor;
		destroyed = false;
		// The flash effect is instantiated only once, as a child of the tower.
		if (settings.spawnFlashEffect && !spawnFlashEffect)
			spawnFlashEffect = Instantiate(settings.spawnFlashEffect, transform).GetComponent<Animator>();

		PostInit();
	}

	protected virtual void PostInit()
	{
		gameObject.SetActive(true);
	}

	public virtual void DeInit()
	{
		if (catapult != null) catapult.DeInit();
	}

	private void SettingsChanged()
	{
		// Rescales current health by new over old maximum, e.g. 50 of 100 becomes 75 when the
		// maximum rises to 150; while no previous maximum is recorded, health resets to full.
		if (prevSetHealth != 0)

			actHealth *= settings.health / prevSetHealth;
		else
		{
			actHealth = settings.health;
		}

		team.towerUI.UpdateTowerHealth(actHealth, settings.health);
		actArmor = settings.armor;
		prevSetHealth = settings.health;
	}

	private NetObject netObj;

	protected virtual void Start()
	{
		settings.Subscribe(SettingsChanged);
	}

	protected virtual void OnDestroy()
	{
		if (SparksNet.rt != null)
		{
			SparksNet.rt.defaultSpawner.UnregisterObject(netId);
		}
		settings.Unscribe(SettingsChanged);
	}

	protected virtual void Update()
	{
		if (team != null && !destroyed)
		{
			// Income is per second, scaled by frame time, and stops once the tower is destroyed.
			team.AddEnergy(settings.energyIncome * Time.deltaTime);
		}
	}

	#region Network
	void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
	{
		// Indices match the senders: 1 from DamageEvtSend, 2 from TakeHealEvtSend.
		switch (evtIndex)
		{
			case 1:
				{
					DamageEvtClass dmgData = MessagePackSerializer.Deserialize<DamageEvtClass>(evtData);
					DamageEvt(dmgData);
				}
				break;
			case 2:
				{
					DamageEvtClass dmgData = MessagePackSerializer.Deserialize<DamageEvtClass>(evtData);
					TakeHealEvt(dmgData);
				}
				break;

			default:
				Debug.LogError("Wrong event index " + evtIndex + " in " + gameObject.name);
				break;
		}
	}


	#endregion
	#region VIEW
	private float prevSetHealth;
	public void HighlightOnInit()
	{
		if (spawnFlashEffect)
			spawnFlashEffect.SetTrigger("Flash");
	}

	public void UpdateCoinSign(int coinCount)
	{
		if (coinCountSign == null)
		{
			// The sign is created at the coin position on the first call and reused afterwards.
			coinCountSign = Instantiate(settings.coinCountText, GetCoinPos(0), Const.QUAT_IDENT).GetComponent<TextMeshPro>();
			coinCountSign.gameObject.SetActive(true);
		}
		coinCountSign.text = coinCount.ToString();
	}
	#endregion
}
