/*
 * Boss unit animation with a second attack driven by animation events: Atack2 stores the callback
 * and raises the Atack2 animator bool, Hit and Twirl forward to the attack callback, and Landing
 * forwards to the landed callback. HitSound plays the attack sound only while hitSoundFix is
 * false, and Atack2 clears the flag so the second attack can sound again. On death it places a
 * pooled totem effect at the boss.
 */
using UnityEngine;

namespace UnitAnimation
{
    public class BossBigAnim : UnitAnim
    {
        [Space(10), Header("Boss Unit Anim")]
        public string deathFxKey;
        public PoolSet totemPool;
        protected int atack2kHash;

        public override void Atack(System.Action callback)
        {
            base.Atack(callback);
        }

        public void Atack2(System.Action callback)
        {
            hitSoundFix = false;
            applyAtackCallback = callback;
            animator.SetBool(atack2kHash, true);
        }

        public void Hit()
        {
            AtackCallback();
        }

        public void HitSound()
        {
            if (!hitSoundFix)
            {
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom(0);
                hitSoundFix = true;
            }
        }

        public void Landing()
        {
            LandedCallback();
        }

        public void StepSound()
        {
            // Steps play only while the controller reports grounded, so airborne frames stay
            // silent.
            if(controller.grounded)
                stepSoundUser.PlayRandom();
        }

        public void Twirl()
        {
            AtackCallback();
        }

        public override void Die(System.Action callback)
        {
            base.Die(callback);
            GameObject go = totemPool.inst.GetObject(deathFxKey).GetGameObject();
            go.transform.position = transform.position;
            OrksTotem ot = go.GetComponent<OrksTotem>();
            ot.Init(0, controller.direction);
            ot.Play();
            // Death and decay start right after the totem is placed, without waiting for an
            // animation event.
            DeathCallback();
            StartDecay();
        }


        protected override void SetHashes()
        {
            // The hash is computed before base.SetHashes runs, while hashesInitalized is still
            // false.
            if (!hashesInitalized)
            {
                atack2kHash = Animator.StringToHash("Atack2");
            }

            base.SetHashes();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            base.InitVisual(set, team);
        }

        public override void Cancel()
        {
            base.Cancel();
        }

        protected override void Start()
        {
            base.Start();
        }
    }
}
