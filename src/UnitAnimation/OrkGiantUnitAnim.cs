/*
 * Animates a giant unit: forwards hit and landing callbacks, plays attack, scream, idle and step
 * sounds, and spawns a pooled death effect. Sound presets are assigned in InitVisual before the
 * base runs. Start launches a coroutine that keeps raising the idle-action flag at randomized
 * intervals for as long as the component runs it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace UnitAnimation {
    public class OrkGiantUnitAnim : UnitAnim {
        [Space(10)]
        [Header("Giant Unit Anim")]
        public float idleActionTime;

        public string deathFxKey;

        protected SoundUser screamSoundUser = new SoundUser();
        public SoundPreset screamSound;
        public AudioClip screamClip;

        public override void Atack(System.Action callback) {
            base.Atack(callback);
        }

        public void Hit() {
            AtackCallback();
        }

        /// <summary>
        /// Plays only while hitSoundFix is false, then latches it so repeated calls stay silent
        /// until it is cleared.
        /// </summary>
        public void HitSound() {
            if (!hitSoundFix) {
                atackSoundUser.PlayRandom();
                hitSoundFix = true;
            }
        }

        public void AttackScreamSound() {
            screamSoundUser.PlayRandom();
        }

        /// <summary>
        /// Plays the fixed screamClip through the scream player instead of a random preset sound.
        /// </summary>
        public void IdleSound() {
            screamSoundUser.Play(screamClip);
        }

        public void Landing() {
            LandedCallback();
        }

        public void StepSound() {
            if (controller.grounded) {
                stepSoundUser.PlayRandom();
            }
        }

        public override void Die(System.Action callback) {
            base.Die(callback);
            GameObject totemGO = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            totemGO.transform.position = transform.position;
            OrksTotem totem = totemGO.GetComponent<OrksTotem>();
            totem.Init(2, controller.direction);
            totem.Play();
            DeathCallback();
        }

        public override void InitVisual(UnitSettings set, Team team) {
            atackSoundUser.SetPreset(atackSound);
            screamSoundUser.SetPreset(screamSound);
            screamSoundUser.SetTrans(transform);
            base.InitVisual(set, team);
        }

        public override void Cancel() {
            // Stops any scream before the base cancel.
            screamSoundUser.Stop();
            base.Cancel();
        }

        protected override void Start() {
            base.Start();
            StartCoroutine(IdleAction());
        }

        /// <summary>
        /// Never exits. Each wait is idleActionTime ±25%, so with 8 it lasts between 6 and 10 s.
        /// The loop only sets the bool and never clears it.
        /// </summary>
        private IEnumerator IdleAction() {
            while (true) {
                float waitDelta = idleActionTime * 0.25f;
                float waitTime = idleActionTime + Random.Range(-waitDelta, waitDelta);
                yield return new WaitForSeconds(waitTime);
                animator.SetBool(idleActionHash, true);
            }
        }
    }
}
