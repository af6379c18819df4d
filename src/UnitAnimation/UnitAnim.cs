/*
 * Drives a unit's Spine skeleton through an Animator by setting bool and float parameters, plays
 * sounds and pooled particle effects, and hands one-shot callbacks back for attack, landing and
 * death. Parameter hashes come from SetHashes, which Awake or InitVisual runs once before Animator
 * calls rely on them. InitVisual prepares a unit for use: it resets the fade, binds sound presets,
 * picks a skin by level and tints the team slots. Death is two-step: Die stores the callback, and
 * StartDecay starts a fade in Update that invokes it on completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

namespace UnitAnimation
{
    public abstract class UnitAnim : MonoBehaviour
    {
        public PoolSet fxPool;
        public string damegeFxKey;
        public float flySpeedKoef;        

        [Header("Sounds"),Space(5)]
        public SoundPreset atackSound;
        public SoundPreset stepsSound;
        public SoundPreset landedSound;
        public SoundPreset jumpSound;
        public SoundPreset deathSound;

        [Header("SkeletonNames"), Space(10)]
        [SpineEvent]
        public string TESTcheckEvent;
        [SpineAttachment]
        public string TESTcheckAttachments;
        [SpineSkin]
        public string TESTcheckSkins;
        [SpineBone]
        public string TESTcheckBones;
        [Space(10)]
        [SpineSkin]
        public string[] skins;
        [SpineSlot]
        public string[] colorSlot;

        public float landedAnimFixTime;

        [Header("Components"), Space(5)]
        public SkeletonAnimator skeleton;
        public Animator animator;
        public UnitController controller;

        /// <summary>
        /// True while Move is off in the animator, so Walk and Stop write it only on a change.
        /// Cancel sets it so that the next Walk turns walking back on.
        /// </summary>
        protected bool stopped;
        /// <summary>
        /// Each callback is invoked at most once and then cleared, so a second trigger without a
        /// new registration does nothing.
        /// </summary>
        protected System.Action landedCallback;
        protected System.Action applyAtackCallback;
        protected System.Action deathCallback;
        protected int atackHash;
        protected int fallingHash;
        protected int walkHash;
        protected int jumpHash;
        protected int flySpeedHash;
        protected int prepareJumpHash;
        protected int cancelHash;
        protected int idleActionHash;
        protected int speedHash;
        protected int dieHash;
        protected int unitLevel;

        protected bool hitSoundFix = false;

        protected SoundUser atackSoundUser = new SoundUser();
        protected SoundUser stepSoundUser = new SoundUser();
        protected SoundUser landedSoundUser = new SoundUser();
        protected SoundUser jumpSoundUser = new SoundUser();
        protected SoundUser deathSoundUser = new SoundUser();

        /// <summary>
        /// Starts at float.MaxValue so the first Walk call writes MoveSpeed; later calls skip the
        /// write when the speed is unchanged.
        /// </summary>
        float actWalkSpeed = float.MaxValue;
        /// <summary>
        /// Handle of the running LandexFix coroutine, kept so a new landing or a landing callback
        /// can stop it.
        /// </summary>
        Coroutine prevLandeFixer;


        protected void AtackCallback()
        {
            if (applyAtackCallback != null)
            {
                applyAtackCallback();
                applyAtackCallback = null;
            }
        }
        protected void LandedCallback()
        {
            if (landedCallback != null)
            {
                landedCallback();
                landedCallback = null;
            }
            if(prevLandeFixer != null)
            {
                StopCoroutine(prevLandeFixer);
                prevLandeFixer = null;
            }
        }
        protected void DeathCallback()
        {
            if(deathCallback != null)
            {
                deathCallback();
                deathCallback = null;
            }
        }
        /// <summary>
        /// The callback waits until AtackCallback runs it; a later Atack replaces it and Cancel
        /// drops it.
        /// </summary>
        public virtual void Atack(System.Action callback)
        {
            hitSoundFix = false;
            applyAtackCallback = callback;
            animator.SetBool(atackHash, true);
        }
        /// <summary>
        /// Dropping the pending attack callback means a cancelled attack never reports back.
        /// </summary>
        public virtual void Cancel()
        {
            stopped = true;
            atackSoundUser.Stop();
            jumpSoundUser.Stop();
            applyAtackCallback = null;
            animator.SetBool(cancelHash, true);
            animator.SetBool(prepareJumpHash, false);
            animator.SetBool(walkHash, false);
        }
        public virtual void PrepareJump()
        {
            animator.SetBool(prepareJumpHash, true);
        }
        public virtual void Jump()
        {
            jumpSoundUser.PlayRandom(0.0f);
            // The effect comes from the shared pool under a fixed key and is placed at the unit's
            // pivot before playing.
            PartFxPlayer fx = fxPool.inst.GetObject("JumpFx").GetComp<PartFxPlayer>();
            fx.transform.position = transform.position;
            fx.Play();
            animator.SetBool(atackHash, false);
            animator.SetBool(jumpHash, true);
            animator.SetBool(prepareJumpHash, false);
        }
        public virtual void Walk(float speed)
        {
            if (actWalkSpeed != speed)
            {
                actWalkSpeed = speed;
                animator.SetFloat(speedHash, speed);
            }
            if(stopped)
            {
                animator.SetBool(walkHash, true);
                stopped = false;
            }
        }
        public virtual void Stop()
        {
            if (stopped == false)
            {
                animator.SetBool(walkHash, false);
                stopped = true;
            }
        }
        public virtual void Fall(float speed)
        {
            // Scales speed into the -1..1 range given to FlySpeed; e.g. speed -8 with flySpeedKoef
            // 0.2 gives -1.6, clamped to -1.
            animator.SetFloat(flySpeedHash, Mathf.Clamp(speed * flySpeedKoef, -1.0f, 1.0f));
            animator.SetBool(fallingHash, true);
        }
        public virtual void TakeDamage()
        {
            PartFxPlayer fx = fxPool.inst.GetObject(damegeFxKey).GetComp<PartFxPlayer>();
            // Adds the body's local centre of mass to the position without applying the
            // transform's rotation or scale.
            fx.transform.position = (Vector2)transform.position + controller.rb.centerOfMass;
            fx.Play();
        }
        public virtual void MissEffect()
        {
            PartFxPlayer fx = fxPool.inst.GetObject("Miss").GetComp<PartFxPlayer>();
            fx.transform.position = (Vector2)transform.position + controller.rb.centerOfMass;
            fx.Play();
        }
        public virtual void Die(System.Action callback)
        {
            deathSoundUser.PlayRandom(0.0f);
            deathCallback = callback;
        }
        /// <summary>
        /// The new callback runs at once through LandedCallback. LandexFix then calls
        /// LandedCallback again after landedAnimFixTime, invoking landedCallback only if it was
        /// assigned in between.
        /// </summary>
        public virtual void Landed(System.Action callback)
        {
            animator.SetBool(atackHash, false);
            animator.SetBool(fallingHash, false);
            landedSoundUser.PlayRandom(0.0f);
            landedCallback = callback;
            // Stopping the previous fixer keeps at most one delayed call pending.
            if (prevLandeFixer != null)
            {
                StopCoroutine(prevLandeFixer);
                prevLandeFixer = null;
            }
            LandedCallback();
            prevLandeFixer = StartCoroutine(LandexFix());
        }
        protected virtual void OnEnable()
        {
            
        }
        IEnumerator LandexFix()
        {
            yield return new WaitForSeconds(landedAnimFixTime);
            prevLandeFixer = null;
            LandedCallback();
        }
        public void SetColor(Color color)
        {
            if (colorSlot.Length > 0)
            {
                foreach(string slot in colorSlot)
                {
                    skeleton.skeleton.FindSlot(slot).SetColor(color);
                }
            }
        }

        /// <summary>
        /// Clears any fade and restores white before rebuilding the visuals; set.level must be a
        /// valid index into skins.
        /// </summary>
        public virtual void InitVisual(UnitSettings set, Team team)
        {
            SetHashes();
            hitSoundFix = true;
            decay = false;
            decayT = 1.0f;
            actColor = Const.COL_WHITE;
            skeleton.skeleton.SetColor(actColor);

            jumpSoundUser.SetPreset(jumpSound);
            jumpSoundUser.SetTrans(transform);
            landedSoundUser.SetPreset(landedSound);
            landedSoundUser.SetTrans(transform);
            stepSoundUser.SetPreset(stepsSound);
            stepSoundUser.SetTrans(transform);
            deathSoundUser.SetPreset(deathSound);
            deathSoundUser.SetTrans(transform);
            atackSoundUser.SetTrans(transform);

            unitLevel = set.level;
            skeleton.initialSkinName = skins[unitLevel];
            // The skeleton is rebuilt so the new initial skin applies, then Rebind resets the
            // animator's bindings and state.
            skeleton.Initialize(true);
            animator.Rebind();

            SetColor(team.color);
        }

        private void Awake()
        {
            SetHashes();
        }
        protected virtual void Start()
        {
            Stop();
            
        }
        protected bool hashesInitalized = false;
        /// <summary>
        /// The hashesInitalized guard lets Awake and InitVisual both call this while the hashes are
        /// computed only once.
        /// </summary>
        protected virtual void SetHashes() {
            if(!hashesInitalized)
            {
                cancelHash = Animator.StringToHash("Cancel");
                atackHash = Animator.StringToHash("Atack");
                fallingHash = Animator.StringToHash("Fall");
                flySpeedHash = Animator.StringToHash("FlySpeed");
                walkHash = Animator.StringToHash("Move");
                prepareJumpHash = Animator.StringToHash("PrepareJump");
                jumpHash = Animator.StringToHash("Jump");
                idleActionHash = Animator.StringToHash("IdleAction");
                speedHash = Animator.StringToHash("MoveSpeed");
                dieHash = Animator.StringToHash("Die");
                hashesInitalized = true;
            }
        }
        Color actColor;
        float decayT;
        bool decay;
        public virtual void StartDecay()
        {
            decay = true;
        }
        protected virtual void Update()
        {
            if(decay)
            {
                // decayT falls from 1 to 0 at decaySpeed per second, fading from COL_WHITE toward
                // COL_CLEARW. With decaySpeed 2 the fade takes 0.5 s before the death callback
                // runs; with decaySpeed 0 it never finishes.
                decayT = Mathf.MoveTowards(decayT, 0.0f, decaySpeed*Time.deltaTime);
                actColor = Color.Lerp(Const.COL_CLEARW, Const.COL_WHITE, decayT);
                skeleton.skeleton.SetColor(actColor);
                if(decayT<=0.0f)
                {
                    decay = false;
                    DeathCallback();
                }
            }
            // Runs every frame, decaying or not, and moves the local position toward
            // interpolationTarget by a fraction Time.unscaledDeltaTime * interpolationSpeed of the
            // remaining distance. For example, 0.016 * 5 gives 8% per frame, regardless of
            // Time.timeScale. Assigning a Vector2 sets local z to 0.
            transform.localPosition = Vector2.Lerp(transform.localPosition, interpolationTarget, Time.unscaledDeltaTime * interpolationSpeed);
        }
        [Header("Lag interpolation"), Space(10)]
        public float interpolationSpeed = 5.0f;
        public Vector2 interpolationTarget;
        public float decaySpeed;
        /// <summary>
        /// Saves the world position so LagIntepolation can put the unit back there later.
        /// </summary>
        public void PrepareLagInterpolation()
        {
            posBeforInterpolation = transform.position;
        }
        Vector3 posBeforInterpolation;
        public virtual void LagIntepolation()
        {
            transform.position = posBeforInterpolation;
        }
    }
}
