/*
 * Drives a flying wizard unit's animation and sound. MagicAtack stores the attack callback and a
 * one-shot magic callback, runs the magic callback at once, re-arms the cast-sound latch and sets
 * the attack flag. Animation events then call CastSound, LaunchProjectile or Hit, which play
 * sounds or run the stored callbacks, and Death starts decay. InitVisual picks the magic bone by
 * settings level, and Die places a pooled particle effect at the body collider's center.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

namespace UnitAnimation
{
    public class WizardAirUnitAnim : UnitAnim
    {
        [Space(10), Header("WizardAir Unit Anim")]
        public SoundPreset atackRangeSound;

        public string dieFx;

        [SpineBone]
        public string[] magicBoneName;

        protected int magicAtackHash;

        private Bone magicBone;

        private Action magicCallback;
        /// <summary>
        /// Latch so the cast sound plays once per MagicAtack.
        /// </summary>
        private bool castEventFix;

        public Vector2 GetMagicPosition()
        {
            return magicBone.GetWorldPosition(transform);
        }

        public void MagicAtack(Transform target, Action callback, Action _magicCallback)
        {
            applyAtackCallback = callback;
            magicCallback = _magicCallback;

            // Runs the magic callback immediately, before the animator flag is set.
            MagicCallback();

            castEventFix = false;
            animator.SetBool(magicAtackHash, true);
        }

        /// <summary>
        /// Clearing the field after invoking makes a second call a no-op until MagicAtack stores a
        /// new callback.
        /// </summary>
        private void MagicCallback()
        {
            if (magicCallback != null)
            {
                magicCallback.Invoke();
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
                // The shared sound user may still hold atackRangeSound from CastSound, so the
                // preset is reset.
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom();

                hitSoundFix = true;
            }
        }

        public void CastSound()
        {
            if (!castEventFix)
            {
                atackSoundUser.SetPreset(atackRangeSound);
                atackSoundUser.PlayRandom();

                castEventFix = true;
            }
        }

        public void LaunchProjectile()
        {
            AtackCallback();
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

        public void Death()
        {
            StartDecay();
        }

        public override void Die(Action callback)
        {
            base.Die(callback);

            PartFxPlayer fx = fxPool.inst.GetObject(dieFx).GetComp<PartFxPlayer>();
            // Placed at the center of the body collider's bounds rather than at the transform
            // origin.
            fx.transform.position = controller.bodyColl.bounds.center;
            fx.Play();

            DeathCallback();
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            // Starts latched, so a cast event before any MagicAtack is silent.
            castEventFix = true;
            base.InitVisual(set, team);

            // For example, level 2 uses magicBoneName[2]; a level past the array's end throws.
            magicBone = skeleton.skeleton.FindBone(magicBoneName[set.level]);
        }

        protected override void SetHashes()
        {
            if (!hashesInitalized)
            {
                // Uses the same "RangeAtack" animator parameter name as the archer's range attack.
                magicAtackHash = Animator.StringToHash("RangeAtack");
            }
            base.SetHashes();
        }
    }
}
