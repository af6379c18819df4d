/*
 * Drives a unit that fights in melee when something touches it and otherwise casts a fireball at a
 * chosen target. Each behaviour tick first checks the one overlapping collider the buffer holds,
 * to capture, heal or strike it. Failing that, it keeps the previously attacked enemy unit if it
 * is still inside the parabolic range, else takes the nearest unit in range, else the enemy tower
 * within atackRange. MagicAtack plays the cast animation, whose callbacks take a fireball from the
 * pool, which LateUpdate keeps at the cast point, and later launch it. The owning peer sends the
 * cast and the end of reload as events, and other peers replay the cast with net set, so no
 * cooldown or event starts there.
 */
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

public class WizardFireUnitCtrl : UnitController
{
	/// <summary>
	/// Despite the name, carries the range attack: damage, splash radius, and the target's spawner
	/// key and network id so peers can find the same object.
	/// </summary>
	[MessagePackObject(false)]
	public class WizardFireHealEvtClass
	{
		[Key("0")]		public float dmg;
		[Key("1")]		public float radius;
		[Key("2")]		public string spawnerId;
		[Key("3")]		public string netId;
	}
	[Space(5), Header("WizardFire Values")]
	public float actMagicDamageMin;
	public float actMagicDamageMax;
	public float actMagicAtackRate;
	public PoolSet projectilePool;
	public Collider2D closeAttackCollider;
	public Vector2 rangeParabola;

	float atackRange;
	float dmgRad;

	/// <summary>
	/// reloading holds the unit still after a cast until a finished reload finds nothing to shoot;
	/// reloadedFixer marks a finished reload whose release has not yet run.
	/// </summary>
	bool reloading;
	bool reloadedFixer;
	WizardFireMagicCtrl magic;

	ContactFilter2D hitFilter = new ContactFilter2D();
	/// <summary>
	/// One slot, so only the first overlap reported is examined.
	/// </summary>
	Collider2D[] hitsBuf = new Collider2D[1];

	protected override void FastUpdateBehaviour()
	{
		base.FastUpdateBehaviour();
		if (!behaviourEnabled)
			return;

		//Если в прыжке, и не приземлен
		//В режиме перезарядки
		if (forwardObstacle || ((!isLanded && grounded) || reloading))
		{
			Move(0);
		}
		else
		{
			Move(targetDirection);
		}
	}

	protected override void UpdateBehaviour()
	{
		base.UpdateBehaviour();

		if (canAttack && isLanded && !jumpPreparation)
		{
			//Если юнит стоит близко к вражескому юниту/башне, то рубить всеми.
			if (closeAttackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
			{
				ICapturable unitCapturable = hitsBuf[0].GetComponent<ICapturable>();
				if (unitCapturable != null)
				{
					if (TryCapture(unitCapturable, false))
						return;
				}

				IDamagable damagableObs = hitsBuf[0].GetComponent<IDamagable>();
				if (damagableObs != null)
				{
					Team tm = damagableObs.GetTeam();
					// Allied objects that report themselves repairable are healed with the melee
					// damage roll; BaseTower always reports false.
					if (tm != enemy && damagableObs.IsRepairable() && !lockUnit)
					{
						Heal(damagableObs, Random.Range(actAtackDamageMin, actAtackDamageMax));
						return;
					}
					else if (tm != team)
					{
						atackedEnemy = damagableObs;
						Atack(damagableObs, Random.Range(actAtackDamageMin, actAtackDamageMax));
						return;
					}
				}
			}

			//Иначе, юзаем магическую атаку.
			List<UnitController> units = enemy.units;
			IDamagable target = null;
			if (units.Count > 0)
			{
				UnitController atakedEnemyUnit = null;
				if (atackedEnemy != null)
					atakedEnemyUnit = atackedEnemy.GetGameObject().GetComponent<UnitController>();

				// A previous target keeps priority only while it is an active enemy unit inside
				// the range curve; otherwise a fresh nearest search runs.
				if (atakedEnemyUnit != null)
				{
					if (atakedEnemyUnit.team == enemy && atakedEnemyUnit.IsActive())
					{
						Vector2 deltaUnitPos = atakedEnemyUnit.transform.position - transform.position;
						if (IsInRange(deltaUnitPos))
						{
							target = atakedEnemyUnit;
						}
						else
							atakedEnemyUnit = null;
					}
					else
					{
						atackedEnemy = null;
						atakedEnemyUnit = null;
					}
				}
				if (target == null)
					target = GetNearstEnemy(transform.position, atackRange, units);
			}
			else
			{
				atackedEnemy = null;
			}

			if (target == null)
			{
				// The tower is tested by straight-line distance rather than the parabola.
				if (Vector2.Distance(enemy.tower.transform.position, transform.position) < atackRange && enemy.tower.IsActive())
				{
					target = enemy.tower;
				}
			}

			if (target != null)
			{
				atackedEnemy = target;
				MagicAtack(atackedEnemy, Random.Range(actMagicDamageMin, actMagicDamageMax), dmgRad);
			}
			else
			{
				atackedEnemy = null;
				// Runs once per finished reload: frees movement, faces the enemy's target and
				// tells peers.
				if (reloadedFixer)
				{
					reloadedFixer = false;
					if (netObj != null)
						ReloadedEvtSend();
					reloading = false;
					OrientTo(enemy.GetTarget().position);
				}
			}
		}
	}

	/// <summary>
	/// A target counts as in range when its offset lies below y = 0.5·a·x² + k, with a and k from
	/// rangeParabola; e.g. a = 0.2, k = 1 and dx = 4 give a limit of 2.6, so dy = 2 is in range and
	/// dy = 3 is not.
	/// </summary>
	bool IsInRange(Vector2 deltaPos)
	{
		//params : x - a; y - k (smyshenie)
		//		y = 0.5 * x * x *A  + k

		float analyticY = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
		if (deltaPos.y < analyticY)
			return true;
		return false;
	}

	public override void Jump(float jumpForce01)
	{
		// A jump ends any hold from reloading.
		reloading = false;
		base.Jump(jumpForce01);
	}

	IDamagable GetNearstEnemy(Vector2 position, float range, List<UnitController> units)
	{
		float neareastDist = float.MaxValue; 
		IDamagable neareastEnemy = null;

		foreach (UnitController enemUnit in units)
		{
			if (!enemUnit.IsActive()) continue;

			Vector2 deltaPos = (Vector2)enemUnit.transform.position - position;
			float dist = deltaPos.magnitude;
			if (enemUnit.settings.flying)
				dist /= 10.0f;
			if (IsInRange(deltaPos) && dist < neareastDist)
			{
				neareastDist = dist;

				neareastEnemy = enemUnit;
			}
		}
		return neareastEnemy;
	}

	protected override void AtackReloaded() {
		reloadedFixer = true;

		OrientTo(enemy.GetTarget().position);
		base.AtackReloaded();
	}

	protected void MagicAtack(IDamagable unit, float damage, float rad, bool net = false)
	{
		// Replayed casts skip these checks, as well as the cooldown and the event sent below.
		if (!net)
		{
			if (!behaviourEnabled)
				return;
			if (team != BaseGameController.inst.myTeam && SparksNet.rt != null)
				return;
		}

		reloading = true;
		attacks = true;
		Transform attackedTransform = unit.GetComp<Transform>();
		OrientTo(attackedTransform.position);

		if (!net)
		{
			canAttack = false;
			if (netObj != null)
				RangeAtackEvtSend(unit, damage, rad);

			StartCoroutine(AtackRateUpdate(actMagicAtackRate));
		}
		(unitAnim as UnitAnimation.WizardFireUnitAnim).MagicAtack(attackedTransform,
			() => {
				// Launch callback: fires the held fireball, if one was spawned, and clears it so
				// LateUpdate stops moving it.
				attacks = false;
				if (magic != null)
				{
					magic.Launch();
					magic = null;
				}

				if (!lockUnit)
				{
					OrientTo(enemy.GetTarget().position);
				}
			},
			() => {
				// Spawn callback: takes a fireball from the pool at the animated cast point and
				// holds it in magic until launch.
				magic = projectilePool.inst.GetObject("WizardFireBall").GetComp<WizardFireMagicCtrl>();
				magic.Init((unitAnim as UnitAnimation.WizardFireUnitAnim).GetMagicPosition(), unit, damage, rad);
			}
		);
	}

	private void LateUpdate()
	{
		if (magic != null)
		{
			// Runs after animation so the held fireball follows the cast point each frame.
			magic.transform.position = (unitAnim as UnitAnimation.WizardFireUnitAnim).GetMagicPosition();
		}
	}

	public override void Cancel()
	{
		base.Cancel();
		// An unlaunched fireball is destroyed when the cast is interrupted; DeInit and Die do the
		// same.
		if (magic != null)
		{
			magic.Destroy();
			magic = null;
		}
	}

	void RangeAtackEvtSend(IDamagable unit, float damage, float rad)
	{
		GameObject targetObj = unit.GetGameObject();
		NetObject targetObjNet = targetObj.GetComponent<NetObject>();
		Debug.Log("eventSend");
		// Without a NetObject on the target nothing is sent, and other peers won't see this cast.
		if (targetObjNet != null)
		{
			WizardFireHealEvtClass evtDat = new WizardFireHealEvtClass();
			evtDat.dmg = damage;
			evtDat.radius = rad;

			evtDat.spawnerId = targetObjNet.spawnerKey;
			evtDat.netId = targetObjNet.id;

			byte[] buf = MessagePackSerializer.Serialize(evtDat);

			netObj.SendEvent((int)EvtType.RangeAtack, buf, false);
		}
		else
		{
			Debug.LogError("Object " + targetObj.name + " not contain netObject");
			return;
		}
	}
	void RangeAtackEvt(WizardFireHealEvtClass atackData)
	{
		Debug.Log("evtrec");

		// The target may already be gone on this peer, in which case the cast is skipped.
		NetObject targetObjNet = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
		if (targetObjNet != null)
		{
			IDamagable unit = targetObjNet.GetComponent<IDamagable>();
			MagicAtack(unit, atackData.dmg, atackData.radius, true);
		}
		else
			Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId +" probably its already death");
	}

	void ReloadedEvtSend()
	{
		// Only the event index matters; the payload is not read.
		byte[] buf = new byte[1];
		netObj.SendEvent((int)EvtType.Reloaded, buf, false);
	}
	void ReloadedEvt()
	{
		reloadedFixer = true;
		reloading = false;
		OrientTo(enemy.GetTarget().position);
	}

	public override void DeInit()
	{
		if (magic != null)
		{
			magic.Destroy();
			magic = null;
		}
		base.DeInit();
	}

	public override void Die()
	{
		if (magic != null)
		{
			magic.Destroy();
			magic = null;
		}
		base.Die();
	}

	IEnumerator IgnoreCollisionFix()
	{
		yield return new WaitForEndOfFrame();
	}

	protected override void SettingsChanged()
	{
		base.SettingsChanged();
		// Keeps the cached magic values in step with live settings edits; PostInit copies the same
		// fields.
		actMagicDamageMin = ((WizardFireUnitSettings)settings).magicDamageMin;
		actMagicDamageMax = ((WizardFireUnitSettings)settings).magicDamageMax;
		actMagicAtackRate = ((WizardFireUnitSettings)settings).magicAtackRate;
		atackRange = ((WizardFireUnitSettings)settings).atackRange;
		dmgRad = ((WizardFireUnitSettings)settings).dmgRad;
	}

	public override void PostInit()
	{
		reloadedFixer = true;
		reloading = false;
		atackedEnemy = null;

		actMagicDamageMin = ((WizardFireUnitSettings)settings).magicDamageMin;
		actMagicDamageMax = ((WizardFireUnitSettings)settings).magicDamageMax;
		actMagicAtackRate = ((WizardFireUnitSettings)settings).magicAtackRate;
		atackRange = ((WizardFireUnitSettings)settings).atackRange;
		dmgRad = ((WizardFireUnitSettings)settings).dmgRad;

		gameObject.SetActive(true);

		StartCoroutine(IgnoreCollisionFix());

		// Melee overlap filter: the neutral watch tower layer plus the enemy team's unit, tower,
		// other and watch tower layers, so enemy must be set before PostInit.
		hitFilter.useLayerMask = true;
		hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
		hitFilter.layerMask |= enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
		base.PostInit();
	}

	protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
	{
		switch (evtIndex)
		{
			case (int)EvtType.RangeAtack: {//ReceiveAtack
					 WizardFireHealEvtClass healData = MessagePackSerializer.Deserialize<WizardFireHealEvtClass>(evtData);
					RangeAtackEvt(healData);
			}
			break;
			case (int)EvtType.Reloaded: {
				ReloadedEvt();
			}
			break;
			default:
				base.SpecEvent(evtIndex, evtData, senderPeer);
				break;
		}
	}
}
