/*
 * Drives a weak unit's animation. It reports hits and landings to the base class, plays step
 * sounds only when grounded, and spawns a pooled death effect. Start launches an endless coroutine
 * that periodically flags an idle action on the animator.
 */
using System.Collections;
using UnityEngine;

namespace UnitAnimation
{
    public class WeakUnitAnim : UnitAnim
    {
        [Space(10)]
        [Header("Weak Unit Anim")]
        public float idleActionTime;
        public string deathFxKey;
        
        
        
        
        








        public void Hit()
        {
            AtackCallback();
        }

        public void HitSound()
        {
            if (!hitSoundFix)
            {
                // Plays once per attack, because hitSoundFix stays set until it is cleared
                // elsewhere.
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
            if(controller.grounded)
                stepSoundUser.PlayRandom();
        }

        public void StartParticlesSystems()
        {
            // The death effect comes from the pool by deathFxKey and plays at the unit's position.
            var death = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            death.transform.position = transform.position;
            death.GetComponent<PartFxPlayer>().Play();
        }
        
        public void Death()
        {
            StartDecay();
        }

        public void BoomSound()
        {
        }

        public void FallHelmetSound()
        {
        }
        
        public override void Die(System.Action callback)
        {
            base.Die(callback);
            
            animator.SetBool(dieHash, true);
        }


        public override void InitVisual(UnitSettings set, Team team)
        {
            // The attack preset must be set before base.InitVisual.
            atackSoundUser.SetPreset(atackSound);
            base.InitVisual(set, team);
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
                float waitDelta = idleActionTime * .25f;
                // With idleActionTime 4, the delta is 1 and each wait falls between 3 and 5
                // seconds; zero makes the loop set the flag every frame.
                float waitTime = idleActionTime + Random.Range(-waitDelta, waitDelta);
                
                yield return new WaitForSeconds(waitTime);
                
                animator.SetBool(idleActionHash, true);
            }
        }
    }
}
