/*
 * Drives a soldier unit's animation. It swaps the animator controller by unit level, picks
 * randomly between two attack animations and toggles an attack mode on higher levels. It also
 * plays a pooled death effect and step and attack sounds. The second attack hash is added to the
 * base hash setup.
 */
using UnityEngine;

namespace UnitAnimation
{
    public class SoldierUnitAnim : UnitAnim
    {
        [Space(10)] [Header("Soldier Unit Anim")] 
        
        public string deathFxKey;

        public RuntimeAnimatorController animator12;

        public RuntimeAnimatorController animator35;
        
        protected int atackHash2;
        
        /// <summary>
        /// Attack mode changes only through ChangeAtackMode, and only for levels above 2.
        /// </summary>
        [System.NonSerialized] public bool atackMode = false;




        public void Hit()
        {
            AtackCallback();
        }

        public void HitSound()
        {
            if (!hitSoundFix)
            {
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
                stepSoundUser.PlayRandom();
        }

        public void StartParticlesSystem()
        {
            // The effect is taken from the shared pool by deathFxKey and placed at the unit's
            // current position before it plays.
            var death = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            death.transform.position = transform.position;
            death.GetComponent<PartFxPlayer>().Play();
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

        public override void Die(System.Action callback)
        {
            base.Die(callback);
            
            animator.SetBool(dieHash, true);
        }


        public override void InitVisual(UnitSettings set, Team team)
        {
            atackSoundUser.SetPreset(atackSound);

            // Levels 0 and 1 use animator12 and level 2 and up use animator35; the controller is
            // swapped before base.InitVisual runs.
            if (set.level < 2)
                animator.runtimeAnimatorController = animator12;
            else
                animator.runtimeAnimatorController = animator35;
            
            
            base.InitVisual(set, team);
        }


        public override void Atack(System.Action callback)
        {
            // The callback is stored for AtackCallback, and hitSoundFix is reset so the next
            // HitSound can play.
            applyAtackCallback = callback;
            hitSoundFix = false;

            // Each attack has an even chance of using the first or the second attack animation.
            animator.SetBool(Random.Range(0f, 1f) >= .5f ? atackHash : atackHash2, true);
        }

        public void ChangeAtackMode(bool mode)
        {
            if (controller.settings.level > 2)
            {
                atackMode = mode;
                animator.SetBool("AtackMode", atackMode);
            }
        }


        protected override void SetHashes()
        {
            // The extra hash is computed only while hashesInitalized is false, and then the base
            // class sets up the shared hashes.
            if (!hashesInitalized)
            {
                atackHash2 = Animator.StringToHash("Atack2");
            }
            
            base.SetHashes();
        }
    }
}
