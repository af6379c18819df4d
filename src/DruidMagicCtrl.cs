/*
 * Pooled healing projectile cast by the druid. Init places it at the source, remembers the target,
 * plays spawn particles and starts LaunchFix, which destroys the projectile if Launch does not
 * arrive within timeFix seconds. Launch cancels that timeout, fixes the travel distance and starts
 * a straight flight. Update moves it by linear interpolation; on arrival it heals the target if
 * still active and plays the effect at the target plus effectOffset, which LateUpdate keeps on the
 * living target. Once the effect stops playing, Destroy returns the object to its pool or destroys
 * it.
 */
using UnityEngine;
using System.Collections;
using MessagePack;

public class DruidMagicCtrl : MonoBehaviour
{

    public float speed;
    /// <summary>
    /// Seconds allowed between Init and Launch before LaunchFix gives up and destroys the
    /// projectile.
    /// </summary>
    public float timeFix;
    public Vector2 effectOffset;
    public ParticleSystem spawnParticles;
    public ParticleSystem flyParticles;
    public ParticleSystem effect;

    public SoundPreset hitSound;

    Vector2 sourcePos;
    Collider2D target;
    Vector2 targetPos;//last target position

    IDamagable targetUnit;//in case died
    float damage;
    bool launched;

    float targetDist;
    float dist;
    /// <summary>
    /// Held so Init, Launch and Destroy can stop a pending timeout.
    /// </summary>
    Coroutine fixerCoroutine;//cancel when error

    bool applied;
    protected SoundUser soundUser = new SoundUser();

    void OnGameEnd(bool value)
    {
        if (value)
            Destroy();
    }

    public void Init(Vector2 _source, IDamagable _unit, float _damage)
    {
        sourcePos = _source;
        damage = _damage;
        
        transform.position = _source;
        //orientation reset for coming vector correct orient
        transform.rotation = Const.QUAT_IDENT;
        
        target = _unit.GetGameObject().GetComponent<Collider2D>();

        targetUnit = _unit; //in case of died 

        // Update does nothing until Launch sets this.
        launched = false;
        applied = false;
        gameObject.SetActive(true);

        //destroy if cant find target
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
        fixerCoroutine = StartCoroutine(LaunchFix());
        
        flyParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        effect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        spawnParticles.Play();


    }
    public void Launch()
    {
        // The game-over subscription is made only at launch, while Destroy always removes it.
        BaseGameController.inst.gameOver.Event += OnGameEnd;
        launched = true;
        dist = 0;
        targetPos = target.bounds.center;
        // Vector2.Lerp clamps its fraction, so overshooting on the last frame ends exactly on
        // targetPos.
        targetDist = Vector2.Distance(sourcePos, targetPos);
        spawnParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        flyParticles.Play();
        //destroy if cant find target
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }

    }
    IEnumerator LaunchFix()
    {
        yield return new WaitForSeconds(timeFix);
        // Cleared first so Destroy does not try to stop this already finishing coroutine.
        fixerCoroutine = null;
        Destroy();
    }
    void ApplyEffect()
    {
        //set stat spell orientation
        effect.transform.rotation = Const.QUAT_IDENT;
        // Placed from the target's transform rather than the projectile, so the effect sits on the
        // healed unit.
        effect.transform.position = ((Vector2)target.transform.position) + effectOffset;
        //dettach spell from destroyed unit (for effect sync and for particles)
        flyParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        effect.Play();
        applied = true;
        soundUser.SetPreset(hitSound);
        soundUser.SetTrans(transform);
        soundUser.PlayRandom();
    }
    void SetOrientation(Vector2 target, Vector2 act)
    {
        transform.right = (target - act).normalized;
    }

    //callback from animation

    public void Destroy()
    {
        BaseGameController.inst.gameOver.Event -= OnGameEnd;
        if (fixerCoroutine != null)
        {
            StopCoroutine(fixerCoroutine);
            fixerCoroutine = null;
        }
        launched = false;
        IPoolable poolObj = GetComponent<IPoolable>();
        if (poolObj != null)
            poolObj.ReturnToPool();
        else
            Destroy(gameObject);
    }

    void LateUpdate()
    {
        // Only while the target is active; otherwise the effect stays where it was applied.
        if (applied && targetUnit != null && targetUnit.IsActive())//Effect coordinates sync
            effect.transform.position = ((Vector2)target.transform.position) + effectOffset;
    }
    void Update()
    {
        if (launched)
        {
            if (dist < targetDist)
            {

                //use last pos unit if deleted
                if (targetUnit != null && !targetUnit.IsActive())
                {
                    // Unlike the arrow, the collider reference is kept; targetPos simply stops
                    // following it.
                    targetUnit = null;
                }
                if (targetUnit != null)
                    targetPos = target.bounds.center;

                dist += speed * Time.deltaTime;
                Vector2 newPos = Vector2.Lerp(sourcePos, targetPos, dist / targetDist);


                transform.position = newPos;
            }
            else
            {
                launched = false;
                if (targetUnit != null)
                {
                    // The damage value is used as the heal amount.
                    targetUnit.TakeHeal(damage);
                }
                ApplyEffect();
            }
        }
        else if (applied)//applied and play effect
        {
            // The projectile lives until the effect finishes, then goes back to the pool.
            if (!effect.isPlaying)
                Destroy();
        }
    }
}
