/*
 * Drives an archer unit's animation and sound. RangeAtack stores an attack callback and sets the
 * range-attack animator flag. After that, animation-event methods such as LaunchSound, Launch,
 * Hit, Landing and StepSound play sounds and run the stored callbacks. Latch flags let each attack
 * sound play once per attack; RangeAtack clears rangeSoundFix and LaunchSound sets it again.
 * InitVisual resolves the bow bone, so it must run before GetBowPosition, and Die spawns a pooled
 * effect object at the unit.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

namespace UnitAnimation
{
    public class OrkArcherUnitAnim : UnitAnim
    {
        [Space(10), Header("Archer Unit Anim")]
        public SoundPreset atackRangeSound;

        public float idleActionTime;
        public string deathFxKey;
        public SoundPreset idleSound;

        /// <summary>
        /// Bone name chosen in the inspector from the Spine skeleton; InitVisual turns it into
        /// bowBone.
        /// </summary>
        [SpineBone]
        public string bowBoneName;

        protected int rangeAtackHash;
        protected int atackModekHash;

        private Bone bowBone;

        [NonSerialized]
        public bool atackMode;    //Ready to atack

        /// <summary>
        /// Latch for the launch sound: true means the sound has already played for the current
        /// attack.
        /// </summary>
        private bool rangeSoundFix;

        protected SoundUser idleSoundUser = new SoundUser();

        /// <summary>
        /// bowBone stays null until InitVisual has run.
        /// </summary>
        public Vector2 GetBowPosition()
        {
            return bowBone.GetWorldPosition(transform);
        }

        public void RangeAtack(Transform target, Action callback)
        {
            applyAtackCallback = callback;
            // Re-arms LaunchSound so this attack gets exactly one launch sound.
            rangeSoundFix = false;

            animator.SetBool(rangeAtackHash, true);
        }

        public void Hit()
        {
            AtackCallback();
        }

        public void HitSound()
        {
            if (!hitSoundFix)
            {
                // atackSoundUser is shared with LaunchSound, which switches it to atackRangeSound,
                // so the melee preset is set again before playing.
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom();

                hitSoundFix = true;
            }
        }

        public void LaunchSound()
        {
            if (!rangeSoundFix)
            {
                atackSoundUser.SetPreset(atackRangeSound);
                atackSoundUser.PlayRandom();

                rangeSoundFix = true;
            }
        }

        public void Launch()
        {
            AtackCallback();
        }

        public void Landing()
        {
            LandedCallback();
        }

        public void StepSound()
        {
            // Step events make no sound while the controller reports the unit as not grounded.
            if (controller.grounded)
            {
                stepSoundUser.PlayRandom();
            }
        }

        public void StoneInHandSound()
        {
            idleSoundUser.PlayRandom();
        }

        public void ChangeAtackMode(bool mode)
        {
            atackMode = mode;
            // Keeps the public field and the animator parameter in step.
            animator.SetBool(atackModekHash, atackMode);
        }

        public override void Die(Action callback)
        {
            base.Die(callback);

            // Fetches a pooled object by deathFxKey and moves it to the unit's position. The
            // OrksTotem component is then given 1 and the controller's facing direction before it
            // plays.
            var totemGO = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            totemGO.transform.position = transform.position;
            OrksTotem totem = totemGO.GetComponent<OrksTotem>();
            totem.Init(1, controller.direction);
            totem.Play();

            DeathCallback();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void SetHashes()
        {
            // Skips re-hashing when hashesInitalized is already set.
            if (!hashesInitalized)
            {
                rangeAtackHash = Animator.StringToHash("RangeAtack");
                atackModekHash = Animator.StringToHash("AtackMode");
            }

            base.SetHashes();
        }

        public override void InitVisual(UnitSettings set, Team team)
        {
            // Starts latched, so a launch event before any RangeAtack plays no sound.
            rangeSoundFix = true;

            atackSoundUser.SetPreset(atackSound);
            idleSoundUser.SetPreset(idleSound);
            idleSoundUser.SetTrans(transform);

            base.InitVisual(set, team);

            // The bone is looked up after base.InitVisual, and the result feeds GetBowPosition.
            bowBone = skeleton.skeleton.FindBone(bowBoneName);
        }
    }
}
