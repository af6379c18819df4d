/*
 * Drives a large unit's animation side effects and sound. Hit spawns a mirrored splash effect,
 * shakes the camera and scene, then reports the attack to the base class. Scream and step sounds
 * go through their own sound users, which InitVisual configures before base setup. Start launches
 * an endless coroutine that periodically flags an idle action on the animator.
 */
using System.Collections;
using MessagePack;
using UnityEngine;

namespace UnitAnimation
{
    public class GiantUnitAnim : UnitAnim
    {
        [Space(10)] [Header("Giant Unit Anim")] 
        public float idleActionTime;
        public Vector2 splashEffectPos;

        public SoundPreset screamSound;
        public AudioClip screamClip;
        
        /// <summary>
        /// Kept apart from the attack sound user so that Cancel can stop the scream alone.
        /// </summary>
        protected SoundUser screamSoundUser = new SoundUser();
        
        
        
        
        
        
        public void Hit()
        {
            // The effects are spawned before AtackCallback, so they appear even if the callback
            // removes or changes the unit.
            SplashEffect();

            InGameUI.inst.camCtrl.Shake(1.5f, transform.position, .5f);
            SceneShaker.Shake(transform.position);
            
            AtackCallback();        
        }


        public void HitSound()
        {
            // It plays only while hitSoundFix is false and then sets it, so a repeated call plays
            // one attack sound until the flag is cleared again.
            if (!hitSoundFix)
            {
                atackSoundUser.PlayRandom();
                hitSoundFix = true;
            }
        }
        
        public void AttackShout()
        {
            screamSoundUser.PlayRandom(randomPitchFactor: 0);
        }
        public void ScreamSound()
        {
            screamSoundUser.Play(screamClip, randomPitchFactor: 0);
        }

        public void Landing()
        {
            LandedCallback();
        }

        public void StepSound()
        {
            if(controller.grounded)
                stepSoundUser.PlayRandom();
        }

        public void StartParticleSystem()
        {
        }

        public void DeathStart()
        {
            StartDecay();
        }
        
        public void BoomSound()
        {
        }

        public void FallHelmetSound()
        {
        }

        public void FallWeaponSound()
        {
        }

        public void MeltSound()
        {
        }
        
        
        private void SplashEffect()
        {
            PartFxPlayer part = fxPool.inst.GetObject("HammerHit").GetComp<PartFxPlayer>();

            Vector2 offz = splashEffectPos;
            // The offset is authored for one facing; when direction is false, x is negated to
            // mirror the splash to the other side.
            if (!controller.direction)
                offz.x = -offz.x;
            
            part.transform.position = (Vector2)transform.position + offz;
            
            part.Play();
        }

        
        
        public override void Die(System.Action callback)
        {
            base.Die(callback);
            
            animator.SetBool(dieHash, true);
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            // The presets are assigned before base.InitVisual so the sound users are ready during
            // base setup.
            atackSoundUser.SetPreset(atackSound);
            screamSoundUser.SetPreset(screamSound);
            screamSoundUser.SetTrans(transform);
            
            base.InitVisual(set, team);
        }


        public override void Cancel()
        {
            screamSoundUser.Stop();
            
            base.Cancel();
        }

        protected override void Start()
        {
            base.Start();

            StartCoroutine(IdleAction());
        }

        
        
        
        
        
        
        
        
        

        IEnumerator IdleAction()
        {
            while (true)
            {
                // The wait is randomized by plus or minus a quarter of idleActionTime, so 8
                // seconds gives a delta of 2 and a wait between 6 and 10 seconds.
                float waitDelta = idleActionTime * .25f;
                float waitTime = idleActionTime + Random.Range(-waitDelta, waitDelta);
                
                yield return new WaitForSeconds(waitTime);
                
                // The bool is only set here and never cleared in this class; the loop runs until
                // the coroutine's object is stopped or destroyed.
                animator.SetBool(idleActionHash, true);
            }
        }
    }
}
