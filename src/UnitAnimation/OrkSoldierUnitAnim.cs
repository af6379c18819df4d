/*
 * Drives the soldier unit's animation hooks: attack and landing callbacks, and attack and step
 * sounds. On death it runs the base death, then takes a pooled effect at the unit's position,
 * starts its OrksTotem facing controller.direction, and finally raises DeathCallback.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace UnitAnimation
{
    public class OrkSoldierUnitAnim : UnitAnim
    {
        [Space(10)]
        [Header("Soldier Unit Anim")]
        public string deathFxKey;

        public void Hit()
        {
            AtackCallback();

        }

        public void HitSound()
        {
            // Only this method sets hitSoundFix, so the attack sound plays once while the flag
            // stays true.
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
            // Step sounds play only while the controller reports the unit grounded.
            if (controller.grounded)
                stepSoundUser.PlayRandom();
        }

        public override void Die(System.Action callback)
        {
            base.Die(callback);
            // The pooled object for deathFxKey must carry an OrksTotem component, or totem is null
            // and the Init call below throws.
            var fx = (fxPool.inst.GetObject(deathFxKey)).GetGameObject();
            fx.transform.position = transform.position;
            var totem = fx.GetComponent<OrksTotem>();
            totem.Init(3, controller.direction);
            totem.Play();
            DeathCallback();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            // The attack sound preset is set before base.InitVisual runs.
            atackSoundUser.SetPreset(atackSound);
            base.InitVisual(set, team);
        }
    }
}
