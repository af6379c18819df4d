/*
 * Flies a lance along a curve from a source to a target collider and re-aims each frame at the
 * target's current centre. On arrival it plays a hit sound and damages the target. Launch
 * subscribes to the game-over and target-death events, and Destroy unsubscribes and returns the
 * object to its pool or destroys it. If the target dies or goes inactive mid-flight, the lance
 * finishes at the last known position and deals no damage.
 */
using UnityEngine;

public class LanceCtrl : MonoBehaviour {
    public float speed;
    public SpriteRenderer sr;
    public PicturesSO sprites;

    protected SoundUser soundUser = new SoundUser();

    public SoundPreset hitSound;

    private SplineCurve curve = new SplineCurve();

    private Vector2 sourcePos;
    private Collider2D target;
    private Vector2 med;
    private IDamagable targetUnit;
    private float damage;
    private bool launched;

    private float targetDist;
    private float dist;
    private Vector2 targPos;

    private void OnGameEnd(bool value) {
        if (value) {
            Destroy();
        }
    }

    private void TargetLost(IDamagable targ) {
        if(targ == targetUnit) {
            targetUnit = null;
            target = null;
        }
    }

    /// <summary>
    /// lvl picks the sprite. The target must have a Collider2D, because its bounds are read right
    /// away.
    /// </summary>
    public void Launch(Vector2 _source, IDamagable _unit, float _damage, int lvl) {
        BaseGameController.inst.gameOver.Event += OnGameEnd;
        sourcePos = _source;
        target = _unit.GetGameObject().GetComponent<Collider2D>();
        targetUnit = _unit;
        targetUnit.OnDeadEvtReg(TargetLost);
        damage = _damage;
        dist = 0f;
        targPos = target.bounds.center;
        // Flight length is fixed here. Progress is dist/targetDist, so a moving target bends the
        // path but does not change how long the flight takes.
        targetDist = Vector2.Distance(sourcePos, target.bounds.center);
        launched = true;
        transform.position = _source;

        med = CalcMed(target.bounds.center, sourcePos);
        SetOrientation(med, _source);
        sr.sprite = sprites.GetPict(lvl);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the curve's control point: the midpoint pushed along the perpendicular by
    /// (|dx|*0.15)^1.5, signed by dx. For dx = 20 the offset is 3^1.5 ≈ 5.2, and a purely vertical
    /// throw gets no bend.
    /// </summary>
    public static Vector2 CalcMed(Vector2 _targetPos, Vector2 _sourcePos) {
        Vector2 delta = (_targetPos - _sourcePos);
        Vector2 normal = Vector3.Cross(delta, Const.V3_FWD).normalized;
        float hDelta = _sourcePos.x - _targetPos.x;
        Vector2 med = Vector2.Lerp(_sourcePos, _targetPos, 0.5f) + normal * Mathf.Pow(Mathf.Abs(hDelta) * 0.15f, 1.5f) * Mathf.Sign(hDelta);

        return med;
    }

    private void SetOrientation(Vector2 target, Vector2 act) {
        gameObject.transform.right = (target - act);
    }

    private void Destroy() {
        if(targetUnit != null) {
            targetUnit.OnDeadEvtUnReg(TargetLost);
        }
        BaseGameController.inst.gameOver.Event -= OnGameEnd;
        launched = false;
        IPoolable poolObj = GetComponent<IPoolable>();
        if (poolObj != null) {
            poolObj.ReturnToPool();
        } else {
            Destroy(gameObject);
        }
    }

    private void Update() {
        if (launched) {
            if (dist < targetDist) {
                // Inactive targets are dropped here as well as through the death event. Once
                // dropped, targPos stays at the last seen centre.
                if (targetUnit != null && !targetUnit.IsActive()) {
                    targetUnit.OnDeadEvtUnReg(TargetLost);
                    targetUnit = null;
                    target = null;
                }
                if(target != null) {
                    targPos = target.bounds.center;
                }
                Vector2 med = CalcMed(targPos, sourcePos);
                // Samples the curve before and after the step so the lance points along its path.
                Vector2 from = curve.GetPosition(sourcePos, med, targPos, dist / targetDist);

                dist += speed * Time.deltaTime;

                Vector2 to = curve.GetPosition(sourcePos, med, targPos, dist / targetDist);
                SetOrientation(to, from);
                transform.position = to;
            } else {
                launched = false;
                // Damage and sound happen only if the target is still held.
                if (targetUnit != null) {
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
