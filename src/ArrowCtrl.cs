/*
 * Pooled arrow that flies along a curve from its launch point to the center of the target's
 * collider, following the target while it is alive and damaging it on arrival. Launch subscribes
 * to game over and the target's death event and fixes the path length. Each Update advances dist
 * by speed, recomputes the curve midpoint and places the arrow at fraction dist/targetDist,
 * turning it along its motion. On arrival it damages and plays the hit sound only if the target is
 * still known, then Destroy unsubscribes and returns the object to its pool or destroys it.
 */
using UnityEngine;
public class ArrowCtrl : MonoBehaviour
{
    public float speed;
    public SoundPreset hitSound;

    Vector2 sourcePos;
    Collider2D target;
    Vector2 med;
    /// <summary>
    /// Nulled by TargetLost or when found inactive; the arrow then finishes its flight to the last
    /// known position and deals no damage.
    /// </summary>
    IDamagable targetUnit;//in case died
    float damage;
    bool launched;

    float targetDist;
    float dist;
    Vector2 targPos;
    public float curveKoef = 0.33f;

    protected SoundUser soundUser = new SoundUser();
    //spline
    SplineCurve curve = new SplineCurve();
    void OnGameEnd(bool value)
    {
        if (value)
            Destroy();
    }
    void TargetLost(IDamagable targ)
    {
        if (targ == targetUnit)
        {
            targetUnit = null;
            target = null;
        }
    }
    //target is center of collider
    public void Launch(Vector2 _source, IDamagable _unit, float _damage)
    {
        BaseGameController.inst.gameOver.Event += OnGameEnd;
        sourcePos = _source;
        target = _unit.GetGameObject().GetComponent<Collider2D>();

        targetUnit = _unit; //in case of died 

        targetUnit.OnDeadEvtReg(TargetLost);


        damage = _damage;
        dist = 0;
        targPos = target.bounds.center;
        // Fixed at launch, so a moving target changes the path but not the flight time, which
        // stays targetDist/speed.
        targetDist = Vector2.Distance(sourcePos, target.bounds.center);
        launched = true;
        transform.position = _source;



        med = CalcMed(target.bounds.center, sourcePos, curveKoef);
        SetOrientation(med, _source);
        gameObject.SetActive(true);

    }

    /// <summary>
    /// Offsets the midpoint perpendicular to the shot by (|dx|*k)^1.5, signed by dx; for dx 10 and
    /// k 0.33 that is 3.3^1.5, about 6.0 units.
    /// </summary>
    public static Vector2 CalcMed(Vector2 _targetPos, Vector2 _sourcePos, float _curveKoef)
    {
        // vector for arrow has direction on team 
        //fly on castle 0 orientation, fly to castle in sourcePos position (mirror)

        //calc mid projectile point
        Vector2 dr = Vector3.Cross(_targetPos - _sourcePos, Const.V3_FWD).normalized;
        float distX = _sourcePos.x - _targetPos.x;
        Vector2 mid = Vector2.Lerp(_sourcePos, _targetPos, 0.5f) +
            (dr * Mathf.Pow(Mathf.Abs(distX)* _curveKoef, 1.5f)) * Mathf.Sign(distX);
        return mid;
    }

    void SetOrientation(Vector2 target, Vector2 act)
    {
        transform.right = (target - act).normalized;
    }
    void Destroy()
    {
        // Unsubscribing before returning to the pool keeps a reused arrow from reacting to its old
        // target's death or the game ending.
        if (targetUnit != null) targetUnit.OnDeadEvtUnReg(TargetLost);
        BaseGameController.inst.gameOver.Event -= OnGameEnd;
        launched = false;
        IPoolable poolObj = GetComponent<IPoolable>();
        if (poolObj != null)
            poolObj.ReturnToPool();
        else
            Destroy(gameObject);
    }
    void Update()
    {
        if (launched)
        {
            if (dist < targetDist)
            {

                //use last pos unit if deleted
                if (targetUnit!=null && !targetUnit.IsActive())
                {
                    targetUnit.OnDeadEvtUnReg(TargetLost);
                    targetUnit = null;
                    target = null;
                }
                if (target != null) targPos = target.bounds.center;
                Vector2 med = CalcMed(targPos, sourcePos, curveKoef);
                // The position before advancing is needed to orient the arrow along the step it
                // takes this frame.
                Vector2 prevPos = curve.GetPosition(sourcePos, med, targPos, dist / targetDist);

                dist += speed * Time.deltaTime;
                Vector2 newPos = curve.GetPosition(sourcePos, med, targPos, dist / targetDist);
                
                
                SetOrientation(newPos, prevPos);
                transform.position = newPos;
            }
            else
            {
                launched = false;
                if (targetUnit != null)
                {
                    soundUser.SetPreset(hitSound);
                    soundUser.SetTrans(transform);
                    soundUser.PlayRandom();
                    targetUnit.Damage(damage);                    
                }
                Destroy();
            }
        }
    }
}
