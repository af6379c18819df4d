/*
 * Animates the boss, holding it dormant with randomly timed idle actions until EnableBoss switches
 * the animator over. Public handlers forward animation events to the base callbacks, and
 * Landing_on_Boar fires the stored enable callback once. Die spawns a totem effect from a pool
 * where the boss stood.
 */
using UnityEngine;

namespace UnitAnimation {
	public class BossBoarAnim : UnitAnim {
		[Space(10), Header("Boss Unit Anim")]
		public float idleActionTime;
		public string deathFxKey;
		public PoolSet totemPool;

		/// <summary>
		/// Held until Landing_on_Boar and cleared after use, so it fires once per enable.
		/// </summary>
		System.Action bossEnabledCallback;
		Coroutine idleActionCoroutine;

		public override void Atack(System.Action callback) {
			base.Atack(callback);
		}

		public void Landing_on_Boar() {
			if (bossEnabledCallback != null) {
				bossEnabledCallback();
				bossEnabledCallback = null;
			}
		}

		public void Hit() {
			AtackCallback();
		}

		public void HitSound() {
			// Plays only while hitSoundFix is false, then sets it.
			if (!hitSoundFix) {
				atackSoundUser.PlayRandom();
				hitSoundFix = true;
			}
		}

		public void Landing() {
			LandedCallback();
		}

		public void StepSound() {
			// Steps stay silent while airborne.
			if (controller.grounded) {
				stepSoundUser.PlayRandom();
			}
		}

		public override void Die(System.Action callback) {
			base.Die(callback);
			// The totem takes the boss position and controller direction before DeathCallback
			// runs.
			var go = totemPool.inst.GetObject(deathFxKey).GetGameObject();
			go.transform.position = transform.position;
			var totem = go.GetComponent<OrksTotem>();
			totem.Init(0, controller.direction);
			totem.Play();

			DeathCallback();
		}

		/// <summary>
		/// Clears the idle flag and stops the idle loop so no idle action plays after waking.
		/// </summary>
		public void EnableBoss(System.Action callback) {
			bossEnabledCallback = callback;
			animator.SetBool("EnableBoss", true);
			animator.SetBool(idleActionHash, false);
			if (idleActionCoroutine != null) {
				StopCoroutine(idleActionCoroutine);
			}
		}

		public override void InitVisual(UnitSettings set, Team team) {
			atackSoundUser.SetPreset(atackSound);
			// Resets EnableBoss before base init so a reused boss starts dormant.
			animator.SetBool("EnableBoss", false);
			base.InitVisual(set, team);
		}

		public override void Cancel() {
			base.Cancel();
		}

		protected override void Start() {
			base.Start();
			idleActionCoroutine = StartCoroutine(IdleAction());
		}

		private System.Collections.IEnumerator IdleAction() {
			while (true) {
				// The wait is idleActionTime plus or minus 25%; 8 gives 6 to 10 seconds.
				float waitDelta = idleActionTime * 0.25f;
				float waitTime = idleActionTime + Random.Range(-waitDelta, waitDelta);

				yield return new WaitForSeconds(waitTime);
				// Sets the idle flag each cycle; nothing here clears it.
				animator.SetBool(idleActionHash, true);
			}
		}
	}
}
