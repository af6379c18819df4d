/*
 * Drives an archer unit's Spine-based animation, sound and effects on top of UnitAnim. InitVisual
 * picks the animator controller by unit level and finds the bow bone. RangeAtack stores the attack
 * callback and raises the range-attack animator flag. The parameterless hook methods (Hit,
 * LaunchArrow, Landing, Death and the sound methods) forward into base callbacks or play sounds,
 * and the rangeSoundFix and hitSoundFix flags make each sound play once. Start runs a coroutine
 * that raises the idle-action flag after random delays.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using System;
using System.Collections;
namespace UnitAnimation
{
    public class ArcherUnitAnim : UnitAnim
    {
         
        [Space(10)][Header("Archer Unit Anim")]
        public SoundPreset atackRangeSound; 
        
        public float idleActionTime;

        public string deathFxKey;

        public RuntimeAnimatorController animator13;
        public RuntimeAnimatorController animator45;


        [SpineBone]
        public string bowBoneName;
        protected int rangeAtackHash;

        /// <summary>
        /// Set in InitVisual; GetBowPosition needs InitVisual to have run first.
        /// </summary>
        Bone bowBone;
        /// <summary>
        /// When true, ReloadSound stays silent. RangeAtack clears it, and the first ReloadSound
        /// call sets it again, so there is one reload sound per attack.
        /// </summary>
        bool rangeSoundFix;

        Coroutine idleActionCoroutene;
        public Vector2 GetBowPosition()
        {
            return bowBone.GetWorldPosition(transform);

        }
        /// <summary>
        /// The target argument is not read; the stored callback fires later through AtackCallback
        /// when Hit or LaunchArrow is called.
        /// </summary>
        public void RangeAtack(Transform target, Action callback)
        {
            applyAtackCallback = callback;
            rangeSoundFix = false;
            animator.SetBool(rangeAtackHash, true);

        }
        public void Hit()
        {
            AtackCallback();
        }
        public void HitSound()
        {
            // Plays only while hitSoundFix is false, then sets it, so repeat calls are silent.
            if (!hitSoundFix)
            {
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom();
                hitSoundFix = true;
            }

        }
        public void ReloadSound()
        {
            if (!rangeSoundFix)
            {
                atackSoundUser.SetPreset(atackRangeSound);
                atackSoundUser.PlayRandom();
                rangeSoundFix = true;
            }
        }
        public void LaunchArrow()
        {
            AtackCallback();
        }
        public void Landing()
        {
            LandedCallback();
        }

        public void StepSound()
        {
            if (controller.grounded) stepSoundUser.PlayRandom();
        }
        public void StartParticlesSystem()
        {
            // Takes a pooled effect by deathFxKey, moves it to the unit's position and plays it.
            GameObject fx = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            fx.transform.position = transform.position;
            fx.GetComponent<PartFxPlayer>().Play();
        }
        public void Death()
        {
            StartDecay();
        }
        public void BoomSound()
        {
        }

        //called from base controller when unit death
        public override void Die(Action callback)
        {
            base.Die(callback);
            animator.SetBool(dieHash, true);

        }
        protected override void Start()
        {
            base.Start(); 
            // Stops any earlier idle loop and clears its flag so only one loop runs.
            if (idleActionCoroutene != null)
            {
                StopCoroutine(idleActionCoroutene);
                animator.SetBool(idleActionHash, false);
                //reset bool
            }
            idleActionCoroutene = StartCoroutine(IdleAction());
            animator.Rebind();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {

            // Starts silenced so ReloadSound does nothing until a RangeAtack call.
            rangeSoundFix = true;
            // view settings;
            if (set.level <= 2) { animator.runtimeAnimatorController = animator13; }
            else { animator.runtimeAnimatorController = animator45; }

            // The controller is chosen before the base setup: levels up to 2 use animator13, and
            // higher levels use animator45.
            base.InitVisual(set, team);
            bowBone = skeleton.skeleton.FindBone(bowBoneName);


        }
        protected override void SetHashes()
        {
            if (!hashesInitalized)
            {
                // Computed only while hashesInitalized is false, before the base method runs.
                rangeAtackHash = Animator.StringToHash("RangeAtack");
            }
            base.SetHashes();
        }

        IEnumerator IdleAction()
        {
            while (true)
            {
                // The wait varies by up to ±25% of the idle time. For example, an idleActionTime
                // of 4 gives a waitDelta of 1, so the wait falls between 3 and 5 seconds. The loop
                // runs until StopCoroutine is called.
                float waitDelta = idleActionTime * 0.25f;
                float waitTime = idleActionTime + UnityEngine.Random.Range(-waitDelta, waitDelta);
                yield return new WaitForSeconds(waitTime);

                animator.SetBool(idleActionHash, true);

            }

        }
    }

}
