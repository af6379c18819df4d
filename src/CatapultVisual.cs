/*
 * Drives a catapult's animation and sounds through Animator parameters and, each frame, keeps a
 * carried payload on a skeleton bone. Init must run first, because it caches the parameter hashes,
 * binds the sound source to this transform and looks up the payload bone. The prepared flag makes
 * the charge sound start once per charging phase, and Unprepare stops it only if it was started.
 * LaunchShell just forwards to launchedCallback.
 */
using Spine.Unity;
using UnityEngine;

public class CatapultVisual : MonoBehaviour
{
    [Header("Sounds")]
    public SoundPreset launchSound;
    public SoundPreset chargeSound;
    [SpineBone] public string payloadBoneName;
    public SkeletonAnimator skeleton;
    public Animator animator;

    private Spine.Bone payloadBone;
    private Transform payload;

    public System.Action launchedCallback;

    private int atackHash;
    private int prepareHash;
    private int loadedkHash;
    private int forceHash;

    private bool prepared;

    protected SoundUser soundUser = new SoundUser();

    public void LaunchShell()
    {
        if(launchedCallback != null)
        {
            launchedCallback();
        }
    }

    /// <summary>
    /// Can be called repeatedly while charging; only the first call after Init, Unprepare or Launch
    /// plays the charge sound, and later calls only update Force with val.
    /// </summary>
    public void Prepare(float val)
    {  
        if(!prepared)
        {
            soundUser.SetPreset(chargeSound);
            soundUser.PlayRandom();
            prepared = true;
        }

        animator.SetBool(prepareHash, true);
        animator.SetFloat(forceHash, val);
    }

    public void Unprepare()
    {
        if (prepared)
        {
            soundUser.Stop();
            prepared = false;
        }

        animator.SetBool(prepareHash, false);
    }

    public void Launch(float val)
    {
        // Clears prepared without calling Stop, so a following Unprepare will not stop any sound.
        prepared = false;
        soundUser.SetPreset(launchSound);
        soundUser.PlayRandom(val);

        animator.SetBool(atackHash, true);
        animator.SetBool(prepareHash, false);
        animator.SetBool(loadedkHash, false);
    }

    public void Unload()
    {
        animator.SetBool(loadedkHash, false);
    }

    public void Reloaded()
    {
        animator.SetBool(loadedkHash, true);
    }

    public void SetPayload(Transform _payload)
    {
        payload = _payload;
    }

    public void ResetPayload()
    {
        payload = null;
    }

    public void Init()
    {
        prepared = false;
        soundUser.SetTrans(transform);

        atackHash = Animator.StringToHash("Atack");
        prepareHash = Animator.StringToHash("Prepare");
        loadedkHash = Animator.StringToHash("Loaded");
        forceHash = Animator.StringToHash("Force");
        payloadBone = skeleton.skeleton.FindBone(payloadBoneName);
    }

    /// <summary>
    /// Runs after this frame's Update calls, so the payload takes the bone's pose from that point
    /// in the frame.
    /// </summary>
    void LateUpdate()
    {
        if(payload != null)
        {
            // payloadBone is only set by Init, so a payload set before Init would hit a null bone
            // here.
            payload.rotation = payloadBone.GetQuaternion();
            payload.position = payloadBone.GetWorldPosition(skeleton.transform);
        }
    }
}
