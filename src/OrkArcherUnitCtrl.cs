/*
 * Drives an archer unit that prefers close-range actions and falls back to ranged throws.
 * UpdateBehaviour checks a close-range trigger collider first. On a hit it tries capture, then
 * heals a repairable unit that is not on the enemy team, then melee-attacks a unit that is not on
 * its own team. With no close hit, it picks a ranged target inside a parabolic zone and fires
 * through the animation, which launches a pooled projectile when the throw completes. Ranged
 * attacks and reload completion are sent to other peers as network events and replayed through
 * SpecEvent. The reloading flag freezes movement from the shot until a reload is seen with nothing
 * left to shoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;
using UnitAnimation;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class OrkArcherUnitCtrl : UnitController
{
	[Space(5f), Header("Archer Values")]
	public float actRangeDamageMin;
	public float actRangeDamageMax;
	public float actRangeAtackRate;
    public PoolSet projectilePool;
    public Collider2D closeAttackCollider;
    public Vector2 rangeParabola;
    private ContactFilter2D hitFilter = new ContactFilter2D();
    private Collider2D[] hitsBuf = new Collider2D[1];
    private bool reloading;
    private bool reloadedFixer;

	protected override void FastUpdateBehaviour()
	{
		base.FastUpdateBehaviour();
		if (!behaviourEnabled)
		{
			return;
		}
		// Stands still while blocked, in the frame between touching ground and being marked
		// landed, or between a shot and its reload.
		if (forwardObstacle || (!isLanded && grounded) || reloading)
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
			// hitsBuf holds one entry, so only the first overlapping collider matching hitFilter's
			// enemy and tower layers is considered.
			if (closeAttackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
			{
				ICapturable capturable = hitsBuf[0].GetComponent<ICapturable>();
				if (capturable != null && TryCapture(capturable))
				{
					return;
				}
				IDamagable damagable = hitsBuf[0].GetComponent<IDamagable>();
				if (damagable != null)
				{
					Team hitTeam = damagable.GetTeam();
					// Healing needs the unit to be off the enemy team, not just on the own team,
					// so neutral repairable objects qualify too.
					if (hitTeam != enemy && damagable.IsRepairable() && !lockUnit)
					{
						(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(true);
						Heal(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
						return;
					}
					if (hitTeam != team)
					{
						atackedEnemy = damagable;
						(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(true);
						Atack(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
						return;
					}
				}
			}
			else if ((unitAnim as OrkArcherUnitAnim).atackMode)
			{
				(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(false);
			}
			atackedEnemy = GetRangeTarget(atackedEnemy);
			if (atackedEnemy != null)
			{
				Transform target = atackedEnemy.GetComp<Transform>();
				RangeAtack(target, atackedEnemy, Random.Range(actRangeDamageMin, actRangeDamageMax));
				return;
			}
			else
			{
				atackedEnemy = null;
			}
			// reloadedFixer is set by AtackReloaded or the network Reloaded event. It is consumed
			// only on a frame with no close hit and no ranged target, which ends reloading and
			// lets the unit move again.
			if (reloadedFixer)
			{
				reloadedFixer = false;
				if (netObj != null)
				{
					ReloadedEvtSend();
				}
				reloading = false;
				OrientTo(enemy.GetTarget().position);
			}
		}
	}

	public override void Jump(float jumpForce01)
	{
		reloading = false;
		base.Jump(jumpForce01);
	}

	/// <summary>
	/// The zone lies below a parabola centred on the archer: limit = 0.5 * dx² * rangeParabola.x +
	/// rangeParabola.y. With (-0.1, 3) and dx = 4, the limit is 2.2, so a target 1 unit higher is
	/// in range and one 2.5 higher is not.
	/// </summary>
	private bool IsInRange(Vector2 deltaPos)
	{
		float limitHeight = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
		return deltaPos.y < limitHeight;
	}

    /// <summary>
    /// Keeps the previous target while it is an active enemy unit still in range. Otherwise it
    /// scans for the nearest active enemy unit in range, and then tries the enemy tower if it can
    /// be hit from a distance. Returns null when nothing qualifies.
    /// </summary>
    private IDamagable GetRangeTarget(IDamagable prevTarget)
	{
		List<UnitController> units = enemy.units;
		UnitController target = null;
		IDamagable damagable = null;
		if (units.Count > 0)
		{
			UnitController prevUnit = null;
			if (prevTarget != null)
			{
				prevUnit = prevTarget.GetComp<UnitController>();
			}
			if (prevUnit != null)
			{
				if (prevUnit.team == enemy && prevUnit.IsActive())
				{
					Vector2 deltaPos = prevUnit.transform.position - base.transform.position;
					if (IsInRange(deltaPos))
					{
						target = prevUnit;
					}
					else
					{
						prevUnit = null;
					}
				}
				else
				{
					prevUnit = null;
				}
			}
			if (target == null)
			{
				float minDist = float.MaxValue;
				foreach (UnitController unit in units)
				{
					if (!unit.IsActive())
					{
						continue;
					}
					Vector2 deltaPos = unit.transform.position - base.transform.position;
					if (IsInRange(deltaPos))
					{
						float magnitude = deltaPos.magnitude;
						if (magnitude < minDist)
						{
							// The tenfold cut is applied after the comparison and stored in
							// minDist. A flying unit at 8 stores 0.8, so a later ground unit at 2
							// no longer wins, while a ground unit seen earlier is not replaced by
							// it.
							if (unit.settings.flying)
							{
								magnitude /= 10f;
							}
							minDist = magnitude;
							target = unit;
						}
					}
				}
			}
		}
		if (target == null)
		{
			if (enemy.tower.canBeDamagedDistantly)
			{
				Vector2 deltaPos = enemy.tower.transform.position - base.transform.position;
				if (IsInRange(deltaPos))
				{
					damagable = enemy.tower;
				}
			}
		}
		else
		{
			damagable = target;
		}
		return damagable;
	}

	protected override void AtackReloaded()
	{
		reloadedFixer = true;
		OrientTo(enemy.GetTarget().position);
		base.AtackReloaded();
	}

	protected void RangeAtack(Transform target, IDamagable unit, float damage, bool net = false)
	{
		// Local calls run only when behaviour is enabled and either this is the local team or no
		// realtime session exists. Calls replayed from the network skip this check as well as the
		// cooldown and sending below.
		if (!net && (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)))
		{
			return;
		}
		reloading = true;
		attacks = true;
		OrientTo(target.position);
		if (!net)
		{
			canAttack = false;
			if (netObj != null)
			{
				RangeAtackEvtSend(unit, damage);
			}
			StartCoroutine(AtackRateUpdate(actRangeAtackRate));
		}
		(unitAnim as OrkArcherUnitAnim).RangeAtack(target, delegate
		{
			attacks = false;
			// Runs when the throw animation fires. The projectile starts at the bow's world
			// position and carries the damage rolled when the attack began.
			projectilePool.inst.GetObject("Stone").GetComp<StoneCtrl>().Launch((unitAnim as OrkArcherUnitAnim).GetBowPosition(), unit, damage, settings.level);
			if (!lockUnit)
			{
				OrientTo(enemy.GetTarget().position);
			}
		});
	}

	private void RangeAtackEvtSend(IDamagable unit, float damage)
	{
		// The target is identified to peers by its NetObject spawner key and id. Targets without a
		// NetObject are not sent at all.
		GameObject go = unit.GetGameObject();
		NetObject hitNetObj = go.GetComponent<NetObject>();
		if (hitNetObj != null)
		{
			ArcherAtackEvtClass archerAtackEvtClass = new ArcherAtackEvtClass();
			archerAtackEvtClass.dmg = damage;
			archerAtackEvtClass.spawnerId = hitNetObj.spawnerKey;
			archerAtackEvtClass.netId = hitNetObj.id;
			byte[] bytes = MessagePackSerializer.Serialize(archerAtackEvtClass);
			netObj.SendEvent((int)ArcherNetEvents.RangeAtackEvt, bytes);
		}
		else
		{
			Debug.LogError("Object " + go.name + " not contain netObject");
		}
	}

	private void RangeAtackEvt(ArcherAtackEvtClass atackData)
	{
		// The target may already have died on this peer, in which case the shot is only logged and
		// skipped.
		NetObject rtObject = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
		if (rtObject != null)
		{
			IDamagable unit = rtObject.GetComponent<IDamagable>();
			RangeAtack(rtObject.transform, unit, atackData.dmg, true);
		}
		else
		{
			Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId + " probably its already death");
		}
	}

	private void ReloadedEvtSend()
	{
		// The payload byte is never read; ReloadedEvt only needs the event index.
		byte[] netData = new byte[1];
		netObj.SendEvent((int)ArcherNetEvents.Reloaded, netData);
	}

	private void ReloadedEvt()
	{
		reloadedFixer = true;
        reloading = false;
        OrientTo(enemy.GetTarget().position);
	}

	private IEnumerator IgnoreCollisionFix()
	{
		yield return new WaitForEndOfFrame();
	}

	protected override void SettingsChanged()
	{
		base.SettingsChanged();
		actRangeDamageMin = (settings as OrkArcherUnitSettings).rangeDamageMin;
		actRangeDamageMax = (settings as OrkArcherUnitSettings).rangeDamageMax;
		actRangeAtackRate = (settings as OrkArcherUnitSettings).rangeAtackRate;
	}

	public override void PostInit()
	{
        reloadedFixer = true;
		reloading = false;
		atackedEnemy = null;
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());
        hitFilter.useLayerMask = true;
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
		// Close-range hits are limited to the neutral watch-tower layer plus the enemy's units,
		// tower, other and watch-tower layers.
		hitFilter.layerMask |= enemy.settings.units;
		hitFilter.layerMask |= enemy.settings.tower;
		hitFilter.layerMask |= enemy.settings.other;
		hitFilter.layerMask |= enemy.settings.watchTower;
		(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(false);
		base.PostInit();
        // Copied after base.PostInit, matching SettingsChanged, so the range values come from the
        // current settings asset.
        actRangeDamageMin = (settings as OrkArcherUnitSettings).rangeDamageMin;
        actRangeDamageMax = (settings as OrkArcherUnitSettings).rangeDamageMax;
        actRangeAtackRate = (settings as OrkArcherUnitSettings).rangeAtackRate;
	}

	protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
	{
		switch (evtIndex)
		{
		case (int)ArcherNetEvents.RangeAtackEvt:
		{
			ArcherAtackEvtClass atackData = MessagePackSerializer.Deserialize<ArcherAtackEvtClass>(evtData);
			RangeAtackEvt(atackData);
			break;
		}
		case (int)ArcherNetEvents.Reloaded:
			ReloadedEvt();
			break;
		default:
			base.SpecEvent(evtIndex, evtData, senderPeer);
			break;
		}
	}

	[MessagePackObject]
	public class ArcherAtackEvtClass
	{
		/// <summary>
		/// Integer-like string keys fix the wire layout. Peers must agree on them, so renumbering
		/// breaks deserialization of events from other clients.
		/// </summary>
		[Key("0")]
		public float dmg;

		[Key("1")]
		public string spawnerId;

		[Key("2")]
		public string netId;
	}
}
