/*
 * Models a tower that heals itself every frame and gives sound and visual feedback when hit.
 * Damage subtracts armor, clamps health and refreshes the team's tower UI. Damaged then plays a
 * sound, fires a damage effect at each 10% health step and restarts the hit animation. Die swaps
 * the skeleton for death particles, and Update deactivates the object once they stop.
 */
using System;
using UnityEngine;
using Spine.Unity;

public class BogeyTower : BaseTower
{
	public ParticleSystem damegeFx;
	public Bounds damegeFxPlace;
	/// <summary>
	/// Health fraction the tower must fall below to fire the next damage effect. It starts at 1 in
	/// Init and drops by 0.1 per effect, so one hit from 0.95 to 0.55 fires only one effect.
	/// </summary>
	float nextDmgThreshold;

	public SoundPreset damageSound;

	public ParticleSystem dieParts;
	public Collider2D coll;

	[NonSerialized]
	public bool incredibleRegen;

	public SkeletonAnimation bogeySkel;
	[SpineAnimation]
	public string dmgAnimation;

	public override void Damage(float damage)
	{
		damage -= actArmor;

		if (damage > 0)
		{
			actHealth = Mathf.Clamp(actHealth - damage, 0, settings.health);
			team.towerUI.UpdateTowerHealth(actHealth, settings.health);

			Damaged(damage);

			if (actHealth <= 0) Die();
		}
	}

	protected override void Damaged(float damage)
	{
		damageSoundUser.PlayRandom(damage);

		if (actHealth > 0)
		{
			if (actHealth / settings.health < nextDmgThreshold)
			{
				nextDmgThreshold -= 0.1f;

				Vector2 fxPos;
				fxPos.x = UnityEngine.Random.Range(damegeFxPlace.min.x, damegeFxPlace.max.x);
				fxPos.y = UnityEngine.Random.Range(damegeFxPlace.min.y, damegeFxPlace.max.y);
				damegeFx.transform.localPosition = fxPos;

				damegeFx.Play(true);
			}

			bogeySkel.AnimationState.SetAnimation(0, dmgAnimation, false);
		}
	}

	SoundUser damageSoundUser = new SoundUser();

	public override void Init()
	{
		damageSoundUser.SetPreset(damageSound);
		damageSoundUser.SetTrans(transform);

		nextDmgThreshold = 1;

		incredibleRegen = true;

		base.Init();

		bogeySkel.gameObject.SetActive(true);
		dieParts.gameObject.SetActive(false);
		dieing = false;

		coll.enabled = true;
	}

	protected override void Update()
	{
		base.Update();

		if (!destroyed && actHealth < settings.health)
		{
			// Heals a share of the missing health per second. With max 100 and health 50,
			// incredibleRegen heals 10 per second at first, and healing slows as the gap shrinks.
			actHealth += (settings.health - actHealth) * (incredibleRegen ? 0.2f : 0.1f) * Time.deltaTime;
			team.towerUI.UpdateTowerHealth(actHealth, settings.health);

			if (actHealth > settings.health)
				actHealth = settings.health;
		}

		if (dieing)
		{
			if (!dieParts.isPlaying)
			{
				gameObject.SetActive(false);
				dieing = false;
			}
		}
	}

	bool dieing;

	public override void Die()
	{
		CallDeathEvt();
		destroyed = true;

		bogeySkel.gameObject.SetActive(false);
		dieParts.gameObject.SetActive(true);
		dieParts.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		dieParts.Play(true);
		dieing = true;

		BaseGameController.inst.TowerDestroyed(this);

		coll.enabled = false;
	}
}
