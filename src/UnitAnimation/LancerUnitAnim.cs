/*
 * Animates a lancer unit with melee and ranged attacks and aims its lance bone at the target.
 * Attack requests store the target collider and callback, and Hit and LaunchProjectile forward to
 * the shared attack callback. UpdateBones, hooked to the skeleton's UpdateLocal from Start, eases
 * rotT toward targetT (0 or 1) to blend the bone from its animated angle to the aimed angle.
 * Rotation switches off once both values reach zero. The sound methods use latch flags, so each
 * plays at most once per attack.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace UnitAnimation {
    public class LancerUnitAnim : UnitAnim {
        [Space(10)]
        [Header("Lancer Unit Anim")]
        public SoundPreset atackRangeSound;
        public string deathFxKey;

        [SpineBone]
        public string lanceSpanwBoneName;
        [SpineBone]
        public string lanceRotBoneName;

        public float weaponRotateLerpSpeed;
        private Bone lanceSpawnBone = null;
        private Bone lanceRotBone = null;
        private Collider2D targetColl = null;
        private bool rotateWeapon = false;
        private bool rangeSoundFix;
        protected int rangeAtackHash;
        protected int atackModekHash;

        private float rotT;
        private float targetT;

        public float testRot;

        public Vector2 GetLancePosition() {
            return lanceSpawnBone.GetWorldPosition(transform);
        }

        [System.NonSerialized]
        public bool atackMode;

        /// <summary>
        /// Starts the melee attack and begins easing the aim back off.
        /// </summary>
        public void AtackLance(Collider2D target, System.Action callback) {
            targetColl = target;
            Atack(callback);
            StopRotateWeapon();
        }

        /// <summary>
        /// Starts the ranged attack by setting the animator bool directly and re-arms ReloadSound
        /// for this attack.
        /// </summary>
        public void RangeAtack(Collider2D target, System.Action callback) {
            applyAtackCallback = callback;
            targetColl = target;
            rangeSoundFix = false;
            animator.SetBool(rangeAtackHash, true);
        }

        public override void Cancel() {
            base.Cancel();
            rotateWeapon = false;
            targetT = 0f;
            rotT = 0f;
        }

        public override void Jump() {
            base.Jump();
            rotateWeapon = false;
            targetT = 0f;
            rotT = 0f;
        }

        public void RotateWeapon() {
            rotateWeapon = true;
            targetT = 1f;
        }

        public void StopRotateWeapon() {
            targetT = 0f;
        }

        public void Hit() {
            StopRotateWeapon();
            AtackCallback();
        }

        public void HitSound() {
            if (!hitSoundFix) {
                atackSoundUser.SetPreset(atackSound);
                atackSoundUser.PlayRandom();
                hitSoundFix = true;
            }
        }

        /// <summary>
        /// Plays only while rangeSoundFix is false. RangeAtack clears it and this method sets it
        /// again.
        /// </summary>
        public void ReloadSound() {
            if (!rangeSoundFix) {
                atackSoundUser.SetPreset(atackRangeSound);
                atackSoundUser.PlayRandom();
                rangeSoundFix = true;
            }
        }

        public void LaunchProjectile() {
            AtackCallback();
        }

        public void Landing() {
            LandedCallback();
        }

        public void StepSound() {
            if (controller.grounded) {
                stepSoundUser.PlayRandom();
            }
        }

        public override void Die(System.Action callback) {
            base.Die(callback);
            targetColl = null;
            GameObject totemGO = fxPool.inst.GetObject(deathFxKey).GetGameObject();
            totemGO.transform.position = transform.position;
            OrksTotem totem = totemGO.GetComponent<OrksTotem>();
            totem.Init(0, controller.direction);
            totem.Play();
            DeathCallback();
        }

        private void UpdateBones(ISkeletonAnimation animated) {
            if (targetColl != null && rotateWeapon) {
                // With weaponRotateLerpSpeed 4, a full blend takes 0.25 s.
                rotT = Mathf.MoveTowards(rotT, targetT, Time.deltaTime * weaponRotateLerpSpeed);
                float angle = 0;
                Vector2 targDir = targetColl.bounds.center - controller.bodyColl.bounds.center;
                // Mirrors the target to the right, so the angle is measured as if facing right and
                // stays within −90..90 degrees.
                targDir.x = Mathf.Abs(targDir.x);
                angle = Vector2.SignedAngle(Const.V2_RIGHT, targDir);
                testRot = angle;
                // Blends from the current applied rotation toward the aim angle converted into the
                // parent bone's space.
                lanceRotBone.Rotation = Mathf.Lerp(lanceRotBone.AppliedRotation, lanceRotBone.parent.WorldToLocalRotation(angle), rotT);

                // Until this happens, the bone keeps being driven even after StopRotateWeapon.
                if (targetT <= 0.001f && rotT <= 0.001f) {
                    rotateWeapon = false;
                }
            }
        }

        public void ChangeAtackMode(bool mode) {
            atackMode = mode;
            animator.SetBool(atackModekHash, atackMode);
        }

        protected override void Start() {
            base.Start();
            skeleton.UpdateLocal += UpdateBones;
        }

        private void OnDestroy() {
            skeleton.UpdateLocal -= UpdateBones;
        }

        public override void InitVisual(UnitSettings set, Team team) {
            // Starts latched, so ReloadSound stays silent until the first RangeAtack.
            rangeSoundFix = true;
            base.InitVisual(set, team);
            lanceSpawnBone = skeleton.skeleton.FindBone(lanceSpanwBoneName);
            lanceRotBone = skeleton.skeleton.FindBone(lanceRotBoneName);
        }

        protected override void SetHashes() {
            // Hashes are computed only while hashesInitalized is false, and before the base sets
            // its own.
            if (!hashesInitalized) {
                rangeAtackHash = Animator.StringToHash("RangeAtack");
                atackModekHash = Animator.StringToHash("AtackMode");
            }
            base.SetHashes();
        }
    }
}
