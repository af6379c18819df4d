/*
 * A pooled coin that appears with a burst, plays an idle action animation at jittered intervals,
 * and reports itself once to its CoinsCollector when a unit's collider enters its trigger. On a
 * pickup, its particles are tinted with the team color. After MoveCoin it flies in two phases.
 * First it accelerates toward flySpeed while steering at the target. Once inside a braking
 * distance, it enters a landing phase in which a factor t decays, fading speed and rotation until
 * the coin snaps onto the target and fires the landing callback. Init must run first, since it
 * sets up the collector and sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinCtrl : MonoBehaviour
{
    public float flySpeed;
    public float flyAcc;
    public float stopDistKoef;
    public float rotSpeed;
    public float flyDecT;
    [Space(5)]
    public Animator anim;
    public float actionTime;
    public ParticleSystem flyParts;
    public ParticleSystem burstParts;

    [HideInInspector]
    public int number;
    [HideInInspector]
    public int value;
    [HideInInspector]
    public CoinsCollector collector;

    bool collected;

    UnityEngine.Events.UnityAction onCoinLandedAction;

    bool moving;
    bool landing;
    Vector2 targetPos;
    float actRot;
    float actSpeed;
    Vector2 transVect;
    float t;

    public SoundPreset sounds;
    SoundUser soundUser = new SoundUser();

    /// <summary>
    /// Loops for as long as the object stays active. The wait is actionTime plus or minus 25%; for
    /// example, an actionTime of 4 gives 3 to 5 seconds between action triggers.
    /// </summary>
    IEnumerator Action()
    {
        while (true)
        {
            yield return new WaitForSeconds(actionTime + UnityEngine.Random.Range(-actionTime * 0.25f, actionTime * 0.25f));
            anim.SetBool("Action", true);
        }
    }

    public void Init(int _number, int _value, CoinsCollector _collector)
    {
        soundUser.SetPreset(sounds);
        soundUser.SetTrans(transform);

        number = _number;
        value = _value;
        collector = _collector;
        collected = false;
        moving = false;
        landing = false;
        gameObject.SetActive(true);
        // The appear clip is restarted from time 0, so a coin reused from the pool replays its
        // entrance.
        anim.Play("appear", -1, 0f);

        flyParts.Stop();
        // Only the RGB is replaced; the alpha keeps the value already set on the particle system.
        ParticleSystem.MainModule m = burstParts.main;
        Color c = Const.COL_WHITE;
        m.startColor = new Color(c.r, c.g, c.b, m.startColor.color.a);
        burstParts.Play();

        soundUser.Play(0);
    }

    /// <summary>
    /// Clears value and collector, then returns the object to its pool when it has an IPoolable
    /// component, or destroys it otherwise.
    /// </summary>
    public void Deinit()
    {
        value = 0;
        collector = null;
        IPoolable poolable = GetComponent<IPoolable>();
        if (poolable != null)
        {
            poolable.ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The collected flag makes sure that several overlapping units produce only one Collect
        // call.
        if (collected)
        {
            return;
        }
        UnitController unit = collision.GetComponent<UnitController>();
        if (unit != null)
        {
            collected = true;
            ParticleSystem.MainModule m = flyParts.main;
            Color c = unit.team.color;
            m.startColor = new Color(c.r, c.g, c.b, m.startColor.color.a);

            m = burstParts.main;
            m.startColor = new Color(c.r, c.g, c.b, m.startColor.color.a);

            collector.Collect(this, unit.team);
        }
    }

    public void MoveCoin(Vector2 position, UnityEngine.Events.UnityAction onCoinLanded)
    {
        soundUser.Play(1);

        actRot = transform.rotation.eulerAngles.z;
        moving = true;
        landing = false;
        actSpeed = 0;
        targetPos = position;

        anim.SetBool("Fly", true);
        flyParts.Play();
        burstParts.Play();

        onCoinLandedAction = onCoinLanded;
    }

    /// <summary>
    /// Unity stops coroutines when a GameObject is deactivated, so the action loop is started again
    /// on each activation from the pool.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(Action());
    }

    void Update()
    {
        if (moving)
        {
            Vector2 dir = targetPos - (Vector2)transform.position;
            float dist = dir.magnitude;

            if (landing)
            {
                // t starts at 1 and drops by flyDecT per second, scaling the step length. For
                // example, a flyDecT of 2 fades the motion out in about half a second.
                t -= Time.deltaTime * flyDecT;
                float trans = actSpeed * Time.deltaTime * t;

                if ((t > 0.001f) && (dist > 0.1f))
                {
                    // As t falls, the rotation blends toward identity and the direction blends
                    // from the old heading toward the target.
                    transform.rotation = Quaternion.Lerp(Const.QUAT_IDENT, transform.rotation, t);
                    transVect = Vector2.Lerp(dir.normalized, transVect, t);
                    transform.Translate(transVect * trans, Space.World);
                }
                else
                {
                    // The landing ends when t is nearly zero or the coin is within 0.1 units. It
                    // then snaps to the exact target position with no rotation.
                    flyParts.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

                    transform.rotation = Const.QUAT_IDENT;
                    transform.position = targetPos;
                    actSpeed = 0f;

                    moving = false;
                    landing = false;
                    onCoinLandedAction();
                }
                return;
            }

            actSpeed = Mathf.MoveTowards(actSpeed, flySpeed, flyAcc * Time.deltaTime);

            // The signed angle from up to the target direction gives the z rotation that points
            // transform.up at the target.
            float needRot = Vector2.SignedAngle(Const.V2_UP, dir);
            actRot = Mathf.LerpAngle(actRot, needRot, rotSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Euler(0f, 0f, actRot);
            transform.Translate(transform.up * actSpeed * Time.deltaTime, Space.World);

            // Landing begins at the braking distance v²/(2a) scaled by stopDistKoef. For example,
            // a speed of 10 and an acceleration of 20 give 2.5, which becomes 3.75 with a koef of
            // 1.5.
            if (dist <= (actSpeed * actSpeed / (2 * flyAcc)) * stopDistKoef)
            {
                transVect = transform.up;
                t = 1f;
                landing = true;
                anim.SetBool("Fly", false);
            }
        }
    }
}
