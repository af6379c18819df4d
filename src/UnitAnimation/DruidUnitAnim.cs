/*
 * Druid animation on a Spine skeleton driven by an Animator. HealAtack stores the attack and magic
 * callbacks, invokes them at once, rearms castEventFix and sets the HealAtack animator flag.
 * Animation events (Hit, HitSound, Cast, Landing, StepSound, Death) call back into the base class,
 * and Cast plays the cast sound only once per HealAtack. LateUpdate keeps the wand particles on
 * the magic bone, which InitVisual looks up by name.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using System;
namespace UnitAnimation
{
    public class DruidUnitAnim : UnitAnim
    {
        [Space(10)][Header("Druid Unit Anim")]
        
        public ParticleSystem wandEffect;
        public SoundPreset healCastSound;

        [SpineBone]
        public string magicBoneName;
        protected int healAtackHash;

        Bone magicBone;
        Action magicCallback;
        /// <summary>
        /// Set true in InitVisual and by the first Cast, cleared by HealAtack, so the cast sound
        /// plays at most once per heal attack.
        /// </summary>
        bool castEventFix;

        public Vector2 GetMagicPosition()
        {
            return magicBone.GetWorldPosition(transform);

        }
        public void HealAtack(Transform target, Action callback, Action _magicCallback)
        {
            applyAtackCallback = callback;
            magicCallback = _magicCallback;//fix if callback not called;
            // Both callbacks run immediately, so a later Cast event finds magicCallback already
            // null and only plays its sound.
            MagicCallback();
            AtackCallback();
            castEventFix = false;
            animator.SetBool(healAtackHash, true);

        }
        void MagicCallback()
        {
            // Cleared after invoking so each assigned callback runs at most once.
            if(magicCallback!=null)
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
            // Guards against repeated hit events playing the attack sound twice.
            if (!hitSoundFix)
            {
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom();
                hitSoundFix = true;
            }

        }
        public void Cast()
        {
            if (!castEventFix)
            {
                MagicCallback();
                //magic launch
                atackSoundUser.SetPreset(healCastSound);
                atackSoundUser.PlayRandom();
                castEventFix = true;
            }
        }
        //in fact not call
        public void LaunchMagic()
        {
            AtackCallback();
        }
        public void Landing()
        {
            LandedCallback();
        }

        public void StepSound()
        {
            // Steps sound only while the controller is grounded.
            if (controller.grounded) stepSoundUser.PlayRandom();
        }
        public void Death()
        {
            StartDecay();
        }

        //called from base controller when unit death
        public override void Die(Action callback)
        {
            base.Die(callback);

            // The wand particles stop before the die animation starts.
            wandEffect.Stop();
            animator.SetBool(dieHash, true);

        }
        void LateUpdate()
        {
            // Runs after animation so the particles follow the bone's final pose this frame.
            wandEffect.transform.position = GetMagicPosition();
        }
        protected override void Start()
        {
            base.Start();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            castEventFix = true;
            base.InitVisual(set, team);
            // Looked up after base.InitVisual; GetMagicPosition and LateUpdate depend on it.
            magicBone = skeleton.skeleton.FindBone(magicBoneName);
            wandEffect.Play();


        }
        protected override void SetHashes()
        {
            // The heal hash is computed only while hashesInitalized is false, before the base
            // hashes.
            if (!hashesInitalized)
            {
                healAtackHash = Animator.StringToHash("HealAtack");
            }
            base.SetHashes();
        }
    }

}
