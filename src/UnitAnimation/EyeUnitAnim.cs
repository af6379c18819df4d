/*
 * Extends the base unit animation: cancelling an attack clears the pending callback and attack
 * flag, death calls DeathCallback right after the base sequence, and walking can start at a random
 * phase.
 */
using UnityEngine;
using UnitAnimation;
using System;

namespace UnitAnimation
{
	public class EyeUnitAnim : UnitAnim
	{
		[Space(10f)]
		[Header("Eye Unit Anim")]
		public string deathFxKey;

		public void CancelAtack()
		{
			applyAtackCallback = null;
			animator.SetBool(atackHash, false);
		}

		public override void Die(Action callback)
		{
			base.Die(callback);
			DeathCallback();
		}

		protected override void Start()
		{
			base.Start();
		}

		public override void InitVisual(UnitSettings set, Team team)
		{
            atackSoundUser.SetPreset(atackSound);
            base.InitVisual(set, team);
		}

		public void AnimatorRandOffset()
		{
			// Normalized start time is drawn from 0 to 0.75, so instances don't begin Walk on the
			// same frame.
			animator.Play("Walk", 0, UnityEngine.Random.Range(0f, 0.75f));
		}
    }
}
