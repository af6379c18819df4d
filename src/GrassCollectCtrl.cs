/*
 * Runs a collectable that a unit of the local team can claim once, and that can be flown to a
 * given point. Init resets its state. OnTriggerEnter2D reports the pickup to the game controller
 * by message. MoveGrass starts a flight that Update plays out in two phases: first a steering
 * acceleration toward the target, then a fading glide that ends snapped onto the target.
 */
using UnityEngine;

public class GrassCollectCtrl : MonoBehaviour
{
    public float flySpeed;
    public float flyAcc;
    public float stopDistKoef;
    public float rotSpeed;
    public float flyDecT;
    public ParticleSystem flyParts;
    public ParticleSystem burstParts;

    public SoundPreset sounds;
    SoundUser soundUser = new SoundUser();

    /// <summary>
    /// Set by the first qualifying trigger so that later contacts are ignored; only Init clears it.
    /// </summary>
    bool collected;
    bool moving;
    bool landing;
    Vector2 targetPos;
    float actRot;
    float actSpeed;

    Vector2 transVect;
    /// <summary>
    /// Landing factor: it is 1 when landing begins and drops by flyDecT per second, scaling both
    /// the glide speed and how much of the old rotation and direction is kept.
    /// </summary>
    float t;


    public void Init()
    {
        collected = false;
        moving = false;
        landing = false;
        soundUser.SetPreset(sounds);
        soundUser.SetTrans(transform);

        transform.localPosition = Const.V3_ZERO;

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collected)
        {
            return;
        }

        var unit = collision.GetComponent<UnitController>();

        if (unit != null && unit.team == BaseGameController.inst.myTeam)
        {
            collected = true;

            BaseGameController.inst.SendMessage("CollectableCollected", this);
        }
    }

    public void MoveGrass(Vector2 position)
    {
        soundUser.Play(1, 1f, null);
       

        // Steering starts from the current heading, so the turn toward the target is gradual.
        actRot = transform.rotation.eulerAngles.z;
        moving = true;
        landing = false;
        actSpeed = 0;
        targetPos = position;
        flyParts.Play(true);
        burstParts.Play(true);
    }


    void Update()
    {

        if (moving)
        {
            var dist = targetPos - (Vector2)transform.position;

            float distMag = dist.magnitude;

            if (landing)
            {
                t -= Time.deltaTime * flyDecT;
                float travel = actSpeed * Time.deltaTime * t;

                if (t > 0.001f && distMag > 0.1f)
                {
                    // As t falls, each frame pulls the rotation further toward identity and blends
                    // the heading toward the straight line to the target.
                    transform.rotation = Quaternion.Lerp(Const.QUAT_IDENT, transform.rotation, t);
                    transVect = Vector2.Lerp(dist.normalized, transVect, t);
                    transform.Translate(transVect * travel, Space.World);
                }
                else
                {
                    // Reached once the glide has faded or is within 0.1 units; the object is
                    // snapped exactly onto the target and set upright.
                    flyParts.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    transform.rotation = Const.QUAT_IDENT;
                    transform.position = targetPos;
                    actSpeed = 0;
                    moving = false;
                    landing = false;
                }

            }
            else
            {
                actSpeed = Mathf.MoveTowards(actSpeed, flySpeed, flyAcc * Time.deltaTime);
                // The object moves along its own up vector, so turning it to this angle from the
                // up axis points it at the target.
                float aimAngle = Vector2.SignedAngle(Const.V2_UP, dist);

                actRot = Mathf.LerpAngle(actRot, aimAngle, rotSpeed * Time.deltaTime);
                transform.rotation = Quaternion.Euler(0, 0, actRot);

                transform.Translate(transform.up * actSpeed * Time.deltaTime, Space.World);

                // Landing begins inside the braking distance v²/(2a) scaled by stopDistKoef.
                // Example: speed 4, acc 8, koef 1.5 gives 16/16*1.5 = 1.5 units.
                if (distMag <= actSpeed * actSpeed / (2 * flyAcc) * stopDistKoef)
                {
                    transVect = transform.up;
                    t = 1;
                    landing = true;
                }
            }
        }
    }
}
