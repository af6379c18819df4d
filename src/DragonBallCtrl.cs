/*
 * Flies a damage projectile along a curved path from a launch point to a target, then plays a hit
 * effect and sound and removes itself. Launch sets all state and subscribes to the target's death
 * event and the game-over event. Each Update then advances along a spline whose bend is recomputed
 * from the target's current centre, so the arc follows a moving target. When the travelled
 * distance reaches the distance measured at launch, damage is dealt once and the effect plays.
 * Once that effect stops, Destroy unsubscribes and returns the object to its pool or destroys it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DragonBallCtrl : MonoBehaviour
{
    protected SoundUser soundUser = new SoundUser();

	private SplineCurve curve = new SplineCurve();
	public float speed;
	public ParticleSystem flyParticles;
    public ParticleSystem effect;
    public SoundPreset hitSound;

	private Vector2 sourcePos;

	private Collider2D target;

    private IDamagable targetUnit;

    private float damage;

	private bool launched;
    
	private bool applied;

	private float targetDist;

	private float dist;

	private Vector2 targPos;

    /// <summary>
    /// Death callback registered in Launch: dropping both references makes the ball keep flying to
    /// the last recorded targPos instead of tracking a dead unit.
    /// </summary>
    private void TargetLost(IDamagable targ)
	{
        if (targ == targetUnit)
		{
			targetUnit = null;
			target = null;
        }
	}

    public void Launch(Vector2 _source, IDamagable _unit, float _damage)
	{
		BaseGameController.inst.gameOver.Event += OnGameEnd;
		sourcePos = _source;
		target = _unit.GetGameObject().GetComponent<Collider2D>();
        targetUnit = _unit;
        targetUnit.OnDeadEvtReg(TargetLost);
        damage = _damage;
		dist = 0f;
		targPos = target.bounds.center;
		// Fixed at launch and used as the path length, so the flight time stays speed-based even
		// if the target moves later.
		targetDist = Vector2.Distance(sourcePos, target.bounds.center);
		launched = true;
        applied = false;
        base.transform.position = _source;
        base.transform.rotation = Const.QUAT_IDENT;
        gameObject.SetActive(true);
        // Clears any hit effect left over from a previous pooled use, so Update does not read
        // isPlaying from an old run.
        effect.Stop(true,ParticleSystemStopBehavior.StopEmittingAndClear);
        flyParticles.Play(true);
	}

	/// <summary>
	/// Returns the spline control point: the midpoint pushed sideways along the line's
	/// perpendicular by (|dx| * 0.33)^1.5, signed by dx. For source (0,0) and target (6,0): dx =
	/// -6, offset = 1.98^1.5 ≈ 2.79, applied as -2.79 times the normal from (3,0).
	/// </summary>
	public static Vector2 CalcMed(Vector2 _targetPos, Vector2 _sourcePos)
	{
		Vector2 normal = Vector3.Cross(_targetPos - _sourcePos, Const.V3_FWD).normalized;
        float distX = _sourcePos.x - _targetPos.x;
		return Vector2.Lerp(_sourcePos, _targetPos, 0.5f) + normal * Mathf.Pow(Mathf.Abs(distX) * 0.33f, 1.5f) * Mathf.Sign(distX);
	}

	private void OnGameEnd(bool value)
	{
		if (value)
		{
			Destroy();
		}
	}

    private void ApplyEffect()
    {
        effect.transform.rotation = Const.QUAT_IDENT;
        if (target != null)
        {
            effect.transform.position = (Vector2)target.bounds.center;
        }
        flyParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        effect.Play(true);
        
        soundUser.SetPreset(hitSound);
        soundUser.SetTrans(transform);
        soundUser.PlayRandom(0, null);
        applied = true;
    }

	/// <summary>
	/// Shared teardown, reached when the hit effect finishes or on game over. Unsubscribing first
	/// stops pooled reuse from getting callbacks from an old target.
	/// </summary>
	private void Destroy()
	{
        if (targetUnit != null)
        {
            targetUnit.OnDeadEvtUnReg(TargetLost);
        }
		BaseGameController.inst.gameOver.Event -= OnGameEnd;
		launched = false;
		IPoolable poolObj = GetComponent<IPoolable>();
		if (poolObj != null)
		{
			poolObj.ReturnToPool();
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		if (!launched) 
        {
            // After impact, launched is false and the object waits here until the hit effect stops
            // playing.
            if (applied && !effect.isPlaying)
            {
                Destroy();
            }            
            return;
        }
		if (dist < targetDist)
		{
			if (targetUnit != null)
			{
                // Catches targets that became inactive without raising the death event and drops
                // them, so later frames fly to the stored position.
                if (!targetUnit.IsActive())
                {
                    targetUnit.OnDeadEvtUnReg(TargetLost);
                    targetUnit = null;
                    target = null;
                }
			}
			if (target != null)
			{
				targPos = target.bounds.center;
			}

            Vector2 controlPoint = CalcMed(targPos, sourcePos);
			dist += speed * Time.deltaTime;
			// t = dist / targetDist goes from 0 towards 1. The last step can overshoot before the
			// branch below ends the flight.
			transform.position = curve.GetPosition(sourcePos, controlPoint, targPos, dist / targetDist);
			return;
		}
		launched = false;
        if (targetUnit != null)
        {
            targetUnit.OnDeadEvtUnReg(TargetLost);
            targetUnit.Damage(damage);
        }
        ApplyEffect();       
	}
}
