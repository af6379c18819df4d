/*
 * Runs a boss unit that stays dormant on a non-colliding layer until EnableleUnit plays its
 * wake-up animation, then walks toward a target x and attacks whatever enemy collider overlaps its
 * attack collider. FastUpdateBehaviour moves it and UpdateBehaviour picks targets through
 * UpdateTarget and starts attacks, but both do nothing until the animation callback sets
 * behaviourEnabled. Damage lands only when the attack animation calls back, and a death
 * registration on the target drops it if it dies first. Die reports the kill to the level 7
 * controller, and DeInit parks the object inactive until the next PostInit.
 */
using UnityEngine;

public class BossBoarCtrl : UnitController {

	/// <summary>
	/// While this sensor overlaps anything, the boss wanders between random x points; otherwise it
	/// heads straight for the enemy tower.
	/// </summary>
	public Sensor lvlOnGroundSensor;
	/// <summary>
	/// deinitLayer is used while dormant and after DeInit; initLayer is applied only when the
	/// enable animation finishes.
	/// </summary>
	public int deinitLayer;
	public int initLayer;

	public Collider2D attackCollider;
	ContactFilter2D attackFilter = new ContactFilter2D();
	/// <summary>
	/// One slot, so OverlapCollider reports at most one hit and only that first collider can be
	/// attacked per update.
	/// </summary>
	Collider2D[] hitsBuf = new Collider2D[1];

	/// <summary>
	/// Attacks since the last wander pick; PostInit starts it at 3, so the first attack pushes it
	/// past 3 and forces a fresh pick.
	/// </summary>
	int attackCnt;

	/// <summary>
	/// Only x is rewritten when wandering; y keeps whatever the last tower copy left there.
	/// </summary>
	Vector2 targ = Vector2.zero;

	protected override void FastUpdateBehaviour() {
		base.FastUpdateBehaviour();
		if (!behaviourEnabled) {
			return;
		}

		// Stops while blocked ahead, or after touching ground but before the landing callback sets
		// isLanded.
		if (forwardObstacle || (!isLanded && grounded)) {
			// forward move stopper
			Move(0);
		} else {
			Move(targetDirection);
		}
	}

	protected override void UpdateBehaviour() {
		if (!behaviourEnabled) {
			return;
		}
		base.UpdateBehaviour();
		// canAttack is cleared in Atack and only then restored by the cooldown coroutine, so one
		// attack starts per cooldown.
		if (canAttack && isLanded && !jumpPreparation) {
			UpdateTarget();
			if (attackCollider.OverlapCollider(attackFilter, hitsBuf) > 0) {
				atackedEnemy = hitsBuf[0].GetComponent<IDamagable>();
				if (atackedEnemy != null) {
					var randDamage = Random.Range(actAtackDamageMin, actAtackDamageMax);
					Atack(atackedEnemy, randDamage);
					attackCnt++;
					return;
				}
			}
		}
	}

	void UpdateTarget() {
		// Only horizontal distance counts toward reaching the target.
		var distTarg = Mathf.Abs(this.transform.position.x - targ.x);
		if (lvlOnGroundSensor.GetObjsOverlapCount() > 0) {
			// Picks a new point after more than 3 attacks, on arrival within 0.3 units, or when
			// blocked.
			if (attackCnt > 3 || distTarg < 0.3f || forwardObstacle) {
				float tX = 0;
				Vector3 d;
				// Redraws a random x between the two towers until it is at least 4 units from the
				// boss; with the boss at x=2, a draw of 5 is rejected (3 away) and 7 is kept.
				do {
					d = enemy.tower.transform.position;
					var enemyTowerX = d.x;
					d = team.tower.transform.position;
					tX = Random.Range(enemyTowerX, d.x);
					// не достаточно близко стоять друг к другу
					d = this.transform.position;
				} while (Mathf.Abs(tX - d.x) < 4.0f);

				targ.x = tX;
				attackCnt = 0;
			}
		} else {
			// Off the ground area, the whole enemy tower position becomes the target.
			targ = enemy.tower.transform.position;
		}

		// Faces the target on every call, whether or not it changed.
		OrientTo(targ);
	}

	/// <summary>
	/// Starts the cooldown, then holds the target with a death registration so a target that dies
	/// mid-swing can be dropped before damage.
	/// </summary>
	protected override void Atack(IDamagable unit, float damage) {
		if (!behaviourEnabled) {
			return;
		}
		canAttack = false;
		attacks = true;
		StartCoroutine(AtackRateUpdate(actAtackRate));

		targetDamagable = unit;
		targetDamagable.OnDeadEvtReg(TargetDeath);
		// If TargetDeath or DeInit already cleared the target by the time the animation calls
		// back, no damage is dealt.
		unitAnim.Atack(() => {
			attacks = false;
			if (targetDamagable != null) {
				targetDamagable.OnDeadEvtUnReg(TargetDeath);
				targetDamagable.Damage(damage);
				targetDamagable = null;
			}
		});
	}

	/// <summary>
	/// The death flag makes repeat calls no-ops; the unit stops, moves to the DeadUnit layer,
	/// notifies the level, and DeInit runs after the death animation.
	/// </summary>
	public override void Die() {
		if (death) {
			return;
		}
		attacks = false;
		jumpPreparation = false;
		behaviourEnabled = false;
		Move(0);
		death = true;

		CallDeathEvt();
		gameObject.layer = LayerMask.NameToLayer("DeadUnit");
		((Lvl7Controller)Lvl7Controller.inst).BoosKilled();
		unitAnim.Die(() => { DeInit(); });
	}

	/// <summary>
	/// Guarded by initilized; clears team and enemy, so both must be set again before PostInit
	/// reads them.
	/// </summary>
	public override void DeInit() {
		if (initilized) {
			initilized = false;
			gameObject.layer = deinitLayer;
			if (targetDamagable != null) {
				targetDamagable.OnDeadEvtUnReg(TargetDeath);
				targetDamagable = null;
			}
			DisableUnit();
			if (healthBar != null) {
				healthBar.DeInit();
				healthBar = null;
			}
			if (team != null) {
				team = null;
			}
			enemy = null;
			StopAllCoroutines();
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Enemy unit layers are left out, so only terrain, the enemy tower and other objects count as
	/// forward obstacles.
	/// </summary>
	protected override void UpdateObstacleLayers() {
		LayerMask obstacles = team.settings.obstacles;
		obstacles |= LayerMask.GetMask("Ground") | enemy.settings.tower | enemy.settings.other;
		forwardSensor.SetMask(obstacles);
	}

	/// <summary>
	/// Behaviour, layer and AI loop switch on only once the animation invokes the callback.
	/// </summary>
	public void EnableleUnit() {
		((UnitAnimation.BossBoarAnim)unitAnim).EnableBoss(() => {
			behaviourEnabled = true;
			gameObject.layer = initLayer;
			StartCoroutine(AIUpdate());
		});
	}

	/// <summary>
	/// The ground mask is taken from the current layer before the switch to deinitLayer, and
	/// behaviourEnabled ends false so the boss idles until EnableleUnit.
	/// </summary>
	public override void PostInit() {
		attackCnt = 3;
		// The offset is scaled by the tower's lossyScale, so a tower with x scale -1 turns an
		// offset of (2,0) into -2.
		SetUnitPos((Vector2)team.tower.transform.position + Vector2.Scale(spawnOffset, team.tower.transform.lossyScale));
		UnlockUnit();
		if (groundSensor != null) {
			groundSensor.SetMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
			grounded = groundSensor.IsOverlapped();
		}
		attackFilter.useLayerMask = true;
		attackFilter.layerMask = enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;

		prevGrounded = grounded;
		isLanded = grounded;

		UpdateObstacleLayers();
		gameObject.layer = deinitLayer;

		actHealth = settings.health;
		actAtackDamageMin = settings.atackDamageMin;
		actAtackDamageMax = settings.atackDamageMax;
		actAtackRate = settings.atackRate;
		actMoveSpeed = settings.moveSpeed;
		actArmor = settings.armor;
		actAvoidence = settings.avoidence;

		death = false;
		behaviourEnabled = false;
		attacks = false;
		jumpPreparation = false;

		OrientTo(enemy.GetTarget().position);
		Move(0);
		gameObject.SetActive(true);

		canAttack = true;
	}

	/// <summary>
	/// Empty overrides keep base jump and lock logic from acting on the boss.
	/// </summary>
	public override void Jump(float jumpForce01) { }

	public override void JumpToPoint(Vector2 point) { }

	public override void PrepareJump(float jumpForce01) { }

	public override void LockUnit() { }

	public override void UnlockUnit() { }
}
