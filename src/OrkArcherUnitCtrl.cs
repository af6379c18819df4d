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
			int num = closeAttackCollider.OverlapCollider(hitFilter, hitsBuf);
			if (num > 0)
			{
				ICapturable component = hitsBuf[0].GetComponent<ICapturable>();
				if (component != null && TryCapture(component))
				{
					return;
				}
				IDamagable component2 = hitsBuf[0].GetComponent<IDamagable>();
				if (component2 != null)
				{
					Team team = component2.GetTeam();
					if (team != enemy && component2.IsRepairable() && !lockUnit)
					{
						(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(true);
						Heal(component2, Random.Range(actAtackDamageMin, actAtackDamageMax));
						return;
					}
					if (team != this.team)
					{
						atackedEnemy = component2;
						(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(true);
						Atack(component2, Random.Range(actAtackDamageMin, actAtackDamageMax));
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
				Transform comp = atackedEnemy.GetComp<Transform>();
				RangeAtack(comp, atackedEnemy, Random.Range(actRangeDamageMin, actRangeDamageMax));
				return;
			}
			else
			{
				atackedEnemy = null;
			}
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

	private bool IsInRange(Vector2 deltaPos)
	{
		float num = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
		return deltaPos.y < num;
	}

    private IDamagable GetRangeTarget(IDamagable prevTarget)
	{
		List<UnitController> units = enemy.units;
		UnitController unitController = null;
		IDamagable damagable = null;
		if (units.Count > 0)
		{
			UnitController unitController2 = null;
			if (prevTarget != null)
			{
				unitController2 = prevTarget.GetComp<UnitController>();
			}
			if (unitController2 != null)
			{
				if (unitController2.team == enemy && unitController2.IsActive())
				{
					Vector2 deltaPos = unitController2.transform.position - base.transform.position;
					if (IsInRange(deltaPos))
					{
						unitController = unitController2;
					}
					else
					{
						unitController2 = null;
					}
				}
				else
				{
					unitController2 = null;
				}
			}
			if (unitController == null)
			{
				float num = float.MaxValue;
				foreach (UnitController unit in units)
				{
					if (!unit.IsActive())
					{
						continue;
					}
					Vector2 vector = unit.transform.position - base.transform.position;
					if (IsInRange(vector))
					{
						float magnitude = vector.magnitude;
						if (magnitude < num)
						{
							if (unit.settings.flying)
							{
								magnitude /= 10f;
							}
							num = magnitude;
							unitController = unit;
						}
					}
				}
			}
		}
		if (unitController == null)
		{
			if (enemy.tower.canBeDamagedDistantly)
			{
				Vector2 deltaPos2 = enemy.tower.transform.position - base.transform.position;
				if (IsInRange(deltaPos2))
				{
					damagable = enemy.tower;
				}
			}
		}
		else
		{
			damagable = unitController;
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
		if (!net && (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)))
		{
			return;
		}
		reloading = true;
		attacks = true;
		Vector2 vector = target.position;
		OrientTo(vector);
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
			projectilePool.inst.GetObject("Stone").GetComp<StoneCtrl>().Launch((unitAnim as OrkArcherUnitAnim).GetBowPosition(), unit, damage, settings.level);
			if (!lockUnit)
			{
				OrientTo(enemy.GetTarget().position);
			}
		});
	}

	private void RangeAtackEvtSend(IDamagable unit, float damage)
	{
		GameObject gameObject = unit.GetGameObject();
		NetObject component = gameObject.GetComponent<NetObject>();
		if (component != null)
		{
			ArcherAtackEvtClass archerAtackEvtClass = new ArcherAtackEvtClass();
			archerAtackEvtClass.dmg = damage;
			archerAtackEvtClass.spawnerId = component.spawnerKey;
			archerAtackEvtClass.netId = component.id;
			byte[] bytes = MessagePackSerializer.Serialize(archerAtackEvtClass);
			netObj.SendEvent(20, bytes);
		}
		else
		{
			Debug.LogError("Object " + gameObject.name + " not contain netObject");
		}
	}

	private void RangeAtackEvt(ArcherAtackEvtClass atackData)
	{
		NetObject rtObject = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
		if (rtObject != null)
		{
			IDamagable component = rtObject.GetComponent<IDamagable>();
			RangeAtack(rtObject.transform, component, atackData.dmg, true);
		}
		else
		{
			Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId + " probably its already death");
		}
	}

	private void ReloadedEvtSend()
	{
		byte[] netData = new byte[1];
		netObj.SendEvent(21, netData);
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
		hitFilter.layerMask |= enemy.settings.units;
		hitFilter.layerMask |= enemy.settings.tower;
		hitFilter.layerMask |= enemy.settings.other;
		hitFilter.layerMask |= enemy.settings.watchTower;
		(unitAnim as OrkArcherUnitAnim).ChangeAtackMode(false);
		base.PostInit();
        actRangeDamageMin = (settings as OrkArcherUnitSettings).rangeDamageMin;
        actRangeDamageMax = (settings as OrkArcherUnitSettings).rangeDamageMax;
        actRangeAtackRate = (settings as OrkArcherUnitSettings).rangeAtackRate;
	}

	protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
	{
		switch (evtIndex)
		{
		case 20:
		{
			ArcherAtackEvtClass atackData = MessagePackSerializer.Deserialize<ArcherAtackEvtClass>(evtData);
			RangeAtackEvt(atackData);
			break;
		}
		case 21:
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
		[Key("0")]
		public float dmg;

		[Key("1")]
		public string spawnerId;

		[Key("2")]
		public string netId;
	}
}
