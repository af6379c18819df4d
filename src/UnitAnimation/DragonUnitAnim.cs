/*
 * Spine-driven visuals and sounds for a dragon unit. Start looks up the attack bone by name, and
 * GetAtackPosition reads that bone's world position, so it needs Start to have run first. Attack
 * forwards to the base attack callback. AttackSound plays once until hitSoundFix is cleared
 * elsewhere. Die takes a death effect from the pool, places it at the unit, initialises its
 * OrksTotem with the controller's facing, plays it, and then reports death. InitVisual sets the
 * attack sound preset before base initialisation runs.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using Spine;
using Spine.Unity;

namespace UnitAnimation
{
    public class DragonUnitAnim : UnitAnim
    {
        [Space(10f), Header("Dragon Unit Anim")]
        public SoundPreset atackRangeSound;
        public string deathFxKey;

        [SpineBone("", "", true, false)]
        public string atackBoneName;
        private Bone atackBone;

        public Vector2 GetAtackPosition()
        {
            return atackBone.GetWorldPosition(transform);
        }

        public void Attack()
        {
            AtackCallback();
        }

        public void AttackSound()
        {
            if (!hitSoundFix)
            {
                atackSoundUser.PlayRandom(0, null);
                hitSoundFix = true;
            }
        }

        public void StepSound()
        {
            stepSoundUser.PlayRandom(0, null);
        }

        public override void Die(System.Action callback)
        {
            base.Die(callback);
            GameObject go = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            go.transform.position = transform.position;
            OrksTotem totem = go.GetComponent<OrksTotem>();
            totem.Init(0, controller.direction);
            totem.Play();
            DeathCallback();
        }

        protected override void Start()
        {
            base.Start();
            atackBone = skeleton.skeleton.FindBone(atackBoneName);
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
			atackSoundUser.SetPreset(atackSound);
            base.InitVisual(set, team);
        }
    }
}
