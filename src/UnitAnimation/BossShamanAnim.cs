/*
 * Drives the boss's animator and forwards its public event methods to the controller's callbacks.
 * MagicAtack stores two callbacks: the attack callback, fired through AtackCallback by Hit or
 * LaunchProjectile, and a magic callback that PrepareMagic fires once per cast. TakeDamage sets
 * one of three damage flags, but only when none is already set. A coroutine started in Start keeps
 * raising the idle-action flag at varying intervals until EnableBoss stops it.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;

namespace UnitAnimation
{
	public class BossShamanAnim : UnitAnim
	{
		[Space(10f)]
		[Header("Boss Unit Anim")]
		public SoundPreset atackRangeSound;
		public float idleActionTime;
		public string deathFxKey;
		public PoolSet totemPool;
		[SpineBone]
		public string magicBoneName;
		protected int magicAtackHash;
		protected int[] dmgHashs = new int[3];
		private Bone magicBone;
		private Action magicCallback;
		private bool castEventFix = false;
		private Coroutine idleActionCoroutine;

		public Vector2 GetMagicPosition()
		{
			return magicBone.GetWorldPosition(transform);
		}

		public override void Atack(Action callback)
		{
			base.Atack(callback);
		}

		public void MagicAtack(Transform target, Action callback, Action _magicCallback)
		{
			applyAtackCallback = callback;
			magicCallback = _magicCallback;
			// Clearing castEventFix lets PrepareMagic fire once for this cast. InitVisual sets it
			// to true, so a PrepareMagic that arrives before any cast does nothing.
			castEventFix = false;
			animator.SetBool(magicAtackHash, true);
		}

		private void MagicCallback()
		{
			if (magicCallback != null)
			{
				magicCallback();
				magicCallback = null;
			}
		}

		public void Hit()
		{
			AtackCallback();
		}

		public void HitSound()
		{
			if (!hitSoundFix)
			{
				atackSoundUser.SetPreset(atackSound);
				atackSoundUser.PlayRandom();
				hitSoundFix = true;
			}
		}

		public void Landing()
		{
			LandedCallback();
		}

		public void StepSound()
		{
			if (controller.grounded)
			{
				stepSoundUser.PlayRandom();
			}
		}

		public void PrepareMagic()
		{
			if (!castEventFix)
			{
				MagicCallback();
				atackSoundUser.SetPreset(atackRangeSound);
				atackSoundUser.PlayRandom();
				castEventFix = true;
			}
		}

		public void LaunchProjectile()
		{
			AtackCallback();
		}

		public override void Die(Action callback)
		{
			base.Die(callback);
			// A death effect, which must carry an OrksTotem component, is spawned from the pool at
			// the boss's position, facing the controller's direction.
			GameObject fx = totemPool.inst.GetObject(deathFxKey).GetGameObject();
			fx.transform.position = transform.position;
			OrksTotem totem = fx.GetComponent<OrksTotem>();
			totem.Init(0, controller.direction);
			totem.Play();
			DeathCallback();
			StartDecay();
		}

		protected override void SetHashes()
		{
			if (!hashesInitalized)
			{
				// "Atack2" drives the magic cast, and the damage flags are Dmg1 to Dmg3.
				magicAtackHash = Animator.StringToHash("Atack2");
				for (int i = 0; i < dmgHashs.Length; i++)
				{
					dmgHashs[i] = Animator.StringToHash("Dmg" + (i + 1));
				}
			}
			base.SetHashes();
		}

		public void EnableBoss(Action callback)
		{
			// Clears the idle-action flag and stops the idle loop; the callback is not invoked.
			animator.SetBool(idleActionHash, false);
            if (idleActionCoroutine != null)
            {
				StopCoroutine(idleActionCoroutine);
			}
		}

		public override void TakeDamage()
		{
			base.TakeDamage();
			bool noDmgPlaying = true;
            for (int i = 0; i < dmgHashs.Length; i++)
            {
                if (animator.GetBool(dmgHashs[i]))
                {
					noDmgPlaying = false;
					break;
				}
			}
            if (noDmgPlaying)
            {
				// A random index from 0 to 2, since the integer Random.Range excludes its upper
				// bound.
				animator.SetBool(dmgHashs[UnityEngine.Random.Range(0, dmgHashs.Length)], true);
			}
		}

		public override void InitVisual(UnitSettings set, Team team)
		{
			castEventFix = true;
			base.InitVisual(set, team);
			magicBone = skeleton.skeleton.FindBone(magicBoneName);
		}

		public override void Cancel()
		{
			base.Cancel();
		}

		protected override void Start()
		{
			base.Start();
			idleActionCoroutine = StartCoroutine(IdleAction());
		}

		private IEnumerator IdleAction()
        {
            while (true)
            {
				// Each wait is jittered by ±25%: with idleActionTime 8 the wait falls between 6
				// and 10 seconds.
				float waitDelta = idleActionTime * 0.25f;
				float waitTime = idleActionTime + UnityEngine.Random.Range(-waitDelta, waitDelta);
				yield return new WaitForSeconds(waitTime);
				animator.SetBool(idleActionHash, true);
			}
		}
	}
}
