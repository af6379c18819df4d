/*
 * Projectile that carries area damage from a caster to a target. Init positions it, locks onto the
 * target's collider, listens for the target's death, and starts a timeout that destroys it if
 * Launch does not follow within timeFix seconds. Update then moves it from the source toward the
 * target's current center. On arrival, ApplyEffect plays the impact effect and damages the target
 * team's units and towers within radius. Once the effect stops, Destroy returns the projectile to
 * its pool or destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WizardFireMagicCtrl : MonoBehaviour
{
    public float speed;
    public float timeFix;
    public ParticleSystem flyParticles;
    public ParticleSystem effect;
    public SoundPreset hitSound;

    protected SoundUser soundUser = new SoundUser();

    private Vector2 sourcePos;
    private Collider2D target;
    private IDamagable targetUnit;
    private float damage;
    private float radius;

    private bool launched;
    private float targetDist;
    private float dist;
    private bool applied;
    private Team targetTeam;
    private Coroutine fixerCoroutine;
    private Vector2 targPos;

    private void OnGameEnd(bool value)
    {
        if (value == true)
            Destroy();
    }

    /// <summary>
    /// Called on target death; the projectile then keeps flying to the last recorded position
    /// instead of following the dead unit.
    /// </summary>
    private void TargetLost(IDamagable targ)
    {
        if (targ == targetUnit)
        {
            targetUnit = null;
            target = null;
        }
    }

    public void Init(Vector2 _source, IDamagable _unit, float _damage, float _radius)
    {
        sourcePos = _source;
        damage = _damage;
        radius = _radius;
        transform.position = _source;
        transform.rotation = Const.QUAT_IDENT;
        target = _unit.GetGameObject().GetComponent<Collider2D>();
        targetUnit = _unit;
        targetTeam = targetUnit.GetTeam();
        targetUnit.OnDeadEvtReg(TargetLost);
        launched = false;
        applied = false;
        gameObject.SetActive(true);
        // A pooled instance may still have a timer from its previous use, so that timer is stopped
        // before a new one starts.
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
        fixerCoroutine = StartCoroutine(LaunchFix());
        effect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        flyParticles.Play();
    }

    public void Launch()
    {
        if (targetUnit == null)
        {
            Destroy();
            return;
        }

        BaseGameController.inst.gameOver.Event += OnGameEnd;
        launched = true;
        dist = 0f;
        // The path length is fixed at launch, so Update reaches the end after targetDist / speed
        // seconds even if the target moves. For example, 6 units at speed 12 always takes 0.5 s,
        // and the lerp stretches to the target's new position.
        targetDist = Vector2.Distance(sourcePos, target.bounds.center);
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
    }

    private IEnumerator LaunchFix()
    {
        yield return new WaitForSeconds(timeFix);
        fixerCoroutine = null;
        Destroy();
    }

    private void ApplyEffect()
    {
        effect.transform.rotation = Const.QUAT_IDENT;
        effect.transform.position = targPos;
        flyParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        effect.Play();
        if (targetUnit != null)
            targetUnit.OnDeadEvtUnReg(TargetLost);
        var units = Physics2D.OverlapCircleAll(targPos, radius, targetTeam.settings.units | targetTeam.settings.tower | targetTeam.settings.watchTower);

        foreach (var unit in units)
        {
            // Every damagable in range takes half damage and the original target takes full
            // damage; for example, damage 40 gives 40 to the target and 20 to each neighbour. The
            // team was captured at Init, so the area is still chosen after the target is lost.
            var damaging = 0.5f;
            if (damaging > 0)
            {
                var damagable = unit.GetComponent<IDamagable>();
                if (damagable == targetUnit)
                    damaging = 1f;
                if (damagable != null)
                    damagable.Damage(damaging * damage);
            }
        }

        soundUser.SetPreset(hitSound);
        soundUser.SetTrans(transform);
        soundUser.PlayRandom();
        applied = true;
    }

    private void SetOrientation(Vector2 target, Vector2 act)
    {
        transform.right = target - act;
    }

    public void Destroy()
    {
        if (targetUnit != null)
            targetUnit.OnDeadEvtUnReg(TargetLost);
        BaseGameController.inst.gameOver.Event -= OnGameEnd;
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
        launched = false;
        var poolCtrl = GetComponent<IPoolable>();
        if (poolCtrl != null)
            poolCtrl.ReturnToPool();
        else
            Destroy(gameObject);
    }

    void Update()
    {
        if (launched)
        {
            if (dist < targetDist)
            {
                if (targetUnit != null && !targetUnit.IsActive())
                {
                    targetUnit = null;
                    target = null;
                }

                if (target != null)
                    targPos = target.bounds.center;

                dist += speed * Time.deltaTime;
                var pos = Vector2.Lerp(sourcePos, targPos, (dist / targetDist));
                transform.position = pos;
            }
            else
            {
                launched = false;
                ApplyEffect();
            }
        }
        else
        {
            // After impact, launched is false and applied is true; the object waits for the impact
            // particles to finish before it is released.
            if (applied && !effect.isPlaying)
                Destroy();

        }
    }

}
