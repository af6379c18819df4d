/*
 * Carries one loaded shot along a curved path to its target and reports the impact back. Catapult
 * adds this component to a pooled object, calls Prepare to store settings and move it to the
 * CatapultPayload layer, then SetTarget, then Launch once the arm releases. Update moves it along
 * a spline bent by the CalcMed control point until the travelled distance reaches the
 * straight-line gap, then hands the impact to Catapult.Expload, which calls ExploadVisual and
 * finally DestroyPayload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CatapultPayload : MonoBehaviour
{
    public PayloadSettings settings;
    public Catapult catapult;
    private float targetDist;
    private float dist;
    private bool launched;
    public int prevLayer;
    private Vector2 launchPos;
    private Vector2 target;
    private Vector2 med;

    protected SoundUser soundUser = new SoundUser();

    private SplineCurve curve = new SplineCurve();

    public void ExploadVisual(Vector2 pos)
    {
        // Clearing launched stops Update from moving it before the object is deactivated.
        launched = false;
        StopAllCoroutines();
        transform.position = pos;
        var ef = settings.fxPool.inst.GetObject(settings.blowEffectKey).GetComp<PartFxPlayer>();
        ef.transform.position = pos;
        ef.Play();

        soundUser.SetPreset(settings.blowUpSound);
        soundUser.SetTrans(transform);
        soundUser.PlayRandom(settings.exploadForce);

        gameObject.SetActive(false);
    }

    private void Expload(Vector2 position)
    {
        catapult.Expload(this, position);
    }

    public void SetTarget(Vector2 _target)
    {
        target = _target;
    }

    public void Prepare(PayloadSettings _settings)
    {
        settings = _settings;
        prevLayer = gameObject.layer;
        launched = false;
        gameObject.layer = LayerMask.NameToLayer("CatapultPayload");
    }

    public void Launch()
    {
        launchPos = transform.position;

        med = CalcMed(target, launchPos);

        Vector2 tempTarget = target;
        float koef = 1f;

        var layerMask = Physics2D.GetLayerCollisionMask(LayerMask.NameToLayer("CatapultPayload"));

        // Steps back along the arc by 0.05 while the target circle overlaps anything that collides
        // with the payload layer; reaching 0 gives up and keeps the aimed target.
        while (Physics2D.OverlapCircle(tempTarget, settings.collRad, layerMask))
        {
            koef -= 0.05f;
            tempTarget = curve.GetPosition(launchPos, med, target, koef);

            if (koef <= 0f)
            {
                tempTarget = target;
                break;
            }
        }

        // Then creeps forward by 0.01, up to 1.5 which lies past the aimed point, until the circle
        // touches something, so the shot lands at the first contact on its path.
        while (Physics2D.OverlapCircle(tempTarget, settings.collRad, layerMask) == null)
        {
            koef += 0.01f;
            tempTarget = curve.GetPosition(launchPos, med, target, koef);

            if (koef > 1.5f)
                break;

        }

        target = tempTarget;
        // The control point is recomputed for the adjusted target, so the flown arc can differ
        // slightly from the one searched.
        med = CalcMed(target, launchPos);
        dist = 0;
        targetDist = Vector2.Distance(launchPos, target);
        launched = true;
    }

    public static Vector2 CalcMed(Vector2 _targetPos, Vector2 _sourcePos)
    {
        Vector2 medSwap = Vector3.Cross(_targetPos - _sourcePos, Const.V3_FWD).normalized;

        float distX = _sourcePos.x - _targetPos.x;
        // The midpoint is shifted sideways by (|dx|·0.33)^1.25, so a horizontal gap of 30 gives
        // about 17.6. Multiplying by the sign of dx cancels the flip of the perpendicular when
        // firing the other way, so the arc bulges to the same side either way.
        Vector2 medMove = Vector2.Lerp(_sourcePos, _targetPos, 0.5f) + medSwap * Mathf.Pow(Mathf.Abs(distX) * 0.33f, 1.25f) * Mathf.Sign(distX);

        return medMove;
    }

    public void DestroyPayload()
    {
        StopAllCoroutines();
        gameObject.layer = prevLayer;
        // Removes only this component; the game object stays with its pool.
        Destroy(this);
    }

    IEnumerator ExploadDelay()
    {
        yield return new WaitForSeconds(10);

        Expload(transform.position);
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Progress is distance over the straight-line gap; on the last frame it can pass 1
        // slightly, but the impact uses target itself.
        if(launched && dist < targetDist)
        {
            dist += settings.speed * Time.deltaTime;

            transform.position = curve.GetPosition(launchPos, med, target, dist / targetDist);

            if (dist >= targetDist)
            {
                Expload(target);
            }
        }
    }
}
