/*
 * Connects the fire wizard's animation to its controller. MagicAtack stores the hit and magic
 * callbacks and starts the RangeAtack animator state. Animation events then call LaunchProjectile
 * or Hit to fire the hit callback, and CastSound to play the ranged sound once per cast.
 * GetMagicPosition reports the world position of the configured Spine bone, which is looked up in
 * InitVisual, so it must not be called before InitVisual.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace UnitAnimation
{
    public class WizardFireUnitAnim : UnitAnim
    {
        [Space(10)]
        [Header("WizardFire Unit Anim")]
        public SoundPreset atackRangeSound;
        public string deathFxKey;
        [SpineBone]
        public string magicBoneName;
        protected int magicAtackHash;

        private Bone magicBone;
        private System.Action magicCallback;
        private bool castEventFix;

        public Vector2 GetMagicPosition()
        {
            return magicBone.GetWorldPosition(transform);
        }

        public void MagicAtack(Transform target, System.Action callback, System.Action _magicCallback)
        {
            applyAtackCallback = callback;
            magicCallback = _magicCallback;
            // The magic callback runs immediately and is cleared, so the later MagicCallback call
            // from CastSound does nothing for this cast; setting castEventFix to false re-arms
            // CastSound.
            MagicCallback();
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
                // The preset is set again each time because CastSound switches atackSoundUser to
                // atackRangeSound.
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom();
                hitSoundFix = true;
            }

        }

        public void CastSound()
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

        public void Landing()
        {
            LandedCallback();
        }

        public void StepSound()
        {
            if (controller.grounded)
                stepSoundUser.PlayRandom();
        }

        public void Death()
        {
            StartDecay();
        }

        public override void Die(System.Action callback)
        {
            base.Die(callback);
            // Same death totem as the weak ork: placed at the unit and given controller.direction.
            var fx = (fxPool.inst.GetObject(deathFxKey)).GetGameObject();
            fx.transform.position = transform.position;
            var totem = fx.GetComponent<OrksTotem>();
            totem.Init(0, controller.direction);
            totem.Play();
            DeathCallback();
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            // Keeps CastSound disarmed until the first MagicAtack.
            castEventFix = true;
            base.InitVisual(set, team);
            magicBone = skeleton.skeleton.FindBone(magicBoneName);
        }

        protected override void SetHashes()
        {
            // The hash is computed only while hashesInitalized is false, and before base.SetHashes
            // runs.
            if (!hashesInitalized)
            {
                magicAtackHash = Animator.StringToHash("RangeAtack");
            }
            base.SetHashes();
        }
    }
}
