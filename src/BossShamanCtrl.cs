/*
 * Drives a boss unit that stays in place (its body type is Kinematic) until the level switches it
 * to Dynamic. When an enemy overlaps its attack collider it strikes in melee; otherwise it casts
 * fireballs at an enemy unit within range, and on a timer it summons flying eye units. Update runs
 * the summon timer, and UpdateBehaviour chooses between Atack and MagicAtack. A cast spans two
 * animation callbacks: the first takes a fireball from the pool and the second launches it, with
 * the `magic` field holding it in between. PostInit needs team and enemy set first, because it
 * reads the team's tower, the enemy's layer settings and a WizardFireUnitSettings cast of
 * settings. Die reports the kill to the level controller and ends in DeInit.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossShamanCtrl : UnitController
{
    /// <summary>
    /// PostInit assigns initLayer and DeInit assigns deinitLayer.
    /// </summary>
    public int deinitLayer;
    public int initLayer;

    /// <summary>
    /// PostInit copies these from the WizardFireUnitSettings; each cast rolls its damage with the
    /// float Random.Range between min and max.
    /// </summary>
    public float actMagicDamageMin;
    public float actMagicDamageMax;
    public float actMagicAtackRate;
    /// <summary>
    /// PostInit sets both from settings. atackRange is compared against straight-line distance when
    /// choosing a magic target, and dmgRad is passed to each fireball.
    /// </summary>
    private float atackRange;
    private float dmgRad;

    public UnitSettings eyeSet;
    /// <summary>
    /// These are the seconds between summons. The eye count is drawn from spawnEyeCntMin to
    /// spawnEyeCntMax inclusive.
    /// </summary>
    public float spawnEyesTime;
    public int spawnEyeCntMin;
    public int spawnEyeCntMax;
    public PoolSet projectilePool;
    /// <summary>
    /// hitsBuf has one slot, so only the first overlapping collider is ever examined.
    /// </summary>
    public Collider2D attackCollider;

    /// <summary>
    /// PostInit limits this filter to the enemy's units, tower, other and watchTower layers.
    /// </summary>
    private ContactFilter2D attackFilter = new ContactFilter2D();
    private Collider2D[] hitsBuf = new Collider2D[1];
    private bool reloadedFixer = false;

    /// <summary>
    /// Seconds accumulated toward the next eye summon.
    /// </summary>
    private float actSpawnTime;
    /// <summary>
    /// The fireball made during cast preparation, held until the attack callback launches it; it is
    /// null between casts.
    /// </summary>
    private WizardFireMagicCtrl magic;

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled)
        {
            return;
        }
        // The boss halts while something blocks it ahead, or while it is grounded but not yet
        // marked as landed; otherwise it moves along targetDirection.
        if ( forwardObstacle || (!isLanded && grounded) )
        {
            Move(0);
        }
        else
        {
            Move(targetDirection);
        }
    }

    protected override void UpdateBehaviour()
    {
        if (!behaviourEnabled)
        {
            return;
        }
        base.UpdateBehaviour();

        // Priority on each AI tick: melee on anything overlapping the attack collider that has
        // IDamagable, then magic on the previous target if it is still valid and in range, then
        // magic on the nearest active enemy unit in range.
        if (canAttack && !jumpPreparation)
        {
            if (attackCollider.OverlapCollider(attackFilter, hitsBuf) > 0)
            {
                // A collider without an IDamagable component yields null here, and the code falls
                // through to the ranged search.
                atackedEnemy = hitsBuf[0].GetComponent<IDamagable>();
                if (atackedEnemy != null)
                {
                    Atack(atackedEnemy, Random.Range(actAtackDamageMin, actAtackDamageMax));
                    return;
                }
            }
            List<UnitController> units = enemy.units;
            IDamagable nearstEnemy = null;
            if (units.Count > 0)
            {
                UnitController nearstUnit = null;
                // The previous target is kept only if it is an active unit of the enemy team
                // closer than atackRange. With atackRange 8, a target 6 away is kept, while one 9
                // away triggers a new search.
                if (atackedEnemy != null)
                {
                    nearstUnit = atackedEnemy.GetGameObject().GetComponent<UnitController>();
                }
                if (nearstUnit != null)
                {
                    if (nearstUnit.team == enemy && nearstUnit.IsActive())
                    {
                        Vector2 atackVec = nearstUnit.transform.position - transform.position;
                        float atackDis = atackVec.magnitude;
                        if (atackDis < atackRange)
                        {
                            nearstEnemy = nearstUnit;
                        }
                        else
                        {
                            nearstUnit = null;
                        }
                    }
                    else
                    {
                        // The target switched teams or went inactive, so it is dropped.
                        atackedEnemy = null;
                        nearstUnit = null;
                    }
                }
                if (nearstEnemy == null)
                {
                    nearstEnemy = GetNearstEnemy(transform.position, atackRange, units);
                }
            }
            else
            {
                // Ranged targets come only from enemy.units, so with no units the target is
                // cleared.
                atackedEnemy = null;
            }
            if (nearstEnemy != null)
            {
                atackedEnemy = nearstEnemy;
                MagicAtack(atackedEnemy, Random.Range(actMagicDamageMin, actMagicDamageMax), dmgRad);
            }
            else
            {
                atackedEnemy = null;
                if (reloadedFixer)
                {
                    reloadedFixer = false;
                    OrientTo(enemy.GetTarget().position);
                }
            }
        }
    }

    /// <summary>
    /// A linear scan that returns the closest active unit strictly closer than range, or null. The
    /// strict comparison keeps the earlier unit on ties. Units at distances 3, 5 and 12 with range
    /// 10 return the one at 3.
    /// </summary>
    private IDamagable GetNearstEnemy(Vector2 position, float range, List<UnitController> units)
    {
        float nearst = float.MaxValue;
        IDamagable nearstEnemy = null;
        foreach (UnitController unit in units)
        {
            if (!unit.IsActive())
            {
                continue;
            }
            Vector2 attackVec = (Vector2)unit.transform.position - position;
            float atackDis = attackVec.magnitude;
            if (atackDis < range && atackDis < nearst)
            {
                nearst = atackDis;
                nearstEnemy = unit;
            }
        }
        return nearstEnemy;
    }

    protected override void Update()
    {
        if (behaviourEnabled)
        {
            // Time only accumulates while behaviour is enabled, and any disabled frame resets it.
            actSpawnTime += Time.deltaTime;
            if (actSpawnTime >= spawnEyesTime)
            {
                // Subtracting instead of zeroing keeps the overshoot: with spawnEyesTime 10, a
                // total of 10.02 spawns eyes and the next cycle starts at 0.02.
                actSpawnTime -= spawnEyesTime;
                SpawnEyes();
            }
        }
        else
        {
            actSpawnTime = 0f;
        }
        base.Update();
    }

    /// <summary>
    /// The eyes are spawned inside the callback given to the animation's Atack, so their position
    /// comes from the magic bone at that moment rather than when the summon began.
    /// </summary>
    private void SpawnEyes()
    {
        ((UnitAnimation.BossShamanAnim)unitAnim).Atack(() => 
        {
            Vector2 eyesSpawnPos = ((UnitAnimation.BossShamanAnim)unitAnim).GetMagicPosition();
            // The integer Random.Range excludes its upper bound, hence the + 1: min 2 and max 4
            // give 2, 3 or 4 eyes.
            int eyesCount = Random.Range(spawnEyeCntMin, spawnEyeCntMax + 1);
            for (int i = 0; i < eyesCount; i++)
            {
                // Each eye comes from the team spawner's pool, receives eyeSet and this team, and
                // is added to the team before Init runs.
                UnitController eye = team.spawner.unitsPool.inst.GetObject("BossShamanEye").GetComp<UnitController>();
                eye.settings = eyeSet;
                eye.team = team;
                team.AddUnit(eye);
                eye.Init();
                Vector3 eyePos = eyesSpawnPos;
                // Each eye is scattered up to one unit in x and y around the bone position, while
                // keeping its own z.
                eyePos.x += Random.Range(-1f, 1f);
                eyePos.y += Random.Range(-1f, 1f);
                Vector3 unitPos = eye.transform.position;
                unitPos.x = eyePos.x;
                unitPos.y = eyePos.y;
                eye.transform.position = unitPos;
            }
        });
    }

    protected void MagicAtack(IDamagable unit, float damage, float rad, bool net = false)
    {
        if (!net)
        {
            // Unless net is true, the cast is skipped when behaviour is disabled, or when this
            // team isn't the local team while SparksNet.rt is non-null; && binds tighter than ||.
            if (!behaviourEnabled || team != BaseGameController.inst.myTeam && SparksNet.rt != null)
            {
                return;
            }
        }
        attacks = true;
        Transform targetObj = unit.GetComp<Transform>();
        OrientTo(targetObj.position);
        if (!net)
        {
            // Only a non-net cast blocks further attacks and starts the reload at
            // actMagicAtackRate.
            canAttack = false;
            StartCoroutine(AtackRateUpdate(actMagicAtackRate));
        }
        ((UnitAnimation.BossShamanAnim)unitAnim).MagicAtack(targetObj, () => 
        {
            // Attack callback: clears attacks, launches the prepared fireball if one exists, then
            // faces the enemy target unless the unit is locked.
            attacks = false;
            if (magic != null)
            {
                magic.Launch();
                magic = null;
            }
            if (!lockUnit)
            {
                OrientTo(enemy.GetTarget().position);
            }
        },
        () =>
        {
            // Preparation callback, which the animation fires at most once per cast: takes a
            // fireball from the pool at the magic bone with this target, damage and radius.
            magic = projectilePool.inst.GetObject("WizardFireBall").GetComp<WizardFireMagicCtrl>();
            magic.Init(((UnitAnimation.BossShamanAnim)unitAnim).GetMagicPosition(), unit, damage, rad);
        });
    }

    protected override void Atack(IDamagable unit, float damage)
    {
        if (!behaviourEnabled)
        {
            return;
        }
        // Melee attacks reload at actAtackRate. TargetDeath is registered so the target's death
        // can be observed before the hit lands; the callback applies damage only if
        // targetDamagable is still set, and unregisters first.
        canAttack = false;
        attacks = true;
        StartCoroutine(AtackRateUpdate(actAtackRate));
        targetDamagable = unit;
        targetDamagable.OnDeadEvtReg(TargetDeath);
        unitAnim.Atack(() =>
        {
            attacks = false;
            if (targetDamagable != null)
            {
                targetDamagable.OnDeadEvtUnReg(TargetDeath);
                targetDamagable.Damage(damage);
                targetDamagable = null;
            }
        });
    }

    public override void Die()
    {
        // The death flag makes repeat calls do nothing. The steps run in order: stop behaviour and
        // movement, mark dead, raise the death event, move to the DeadUnit layer, notify the level
        // (cast to Lvl14Controller), then run DeInit once the death animation calls back.
        if (!death)
        {
            attacks = false;
            jumpPreparation = false;
            behaviourEnabled = false;
            Move(0);
            death = true;
            CallDeathEvt();
            gameObject.layer = LayerMask.NameToLayer("DeadUnit");
            ((Lvl14Controller)BaseGameController.inst).BoosKilled();
            unitAnim.Die(() =>
            {
                DeInit();
            });
        }
    }

    public override void DeInit()
    {
        // The initilized flag makes a second DeInit return at once.
        if (!initilized)
        {
            return;
        }
        initilized = false;
        gameObject.layer = deinitLayer;
        if (targetDamagable != null)
        {
            targetDamagable.OnDeadEvtUnReg(TargetDeath);
            targetDamagable = null;
        }
        // This releases the pending melee target's death handler and the health bar, clears team
        // and enemy, and stops every coroutine, including the reloads and AIUpdate that PostInit
        // started.
        DisableUnit();
        if (healthBar != null)
        {
            healthBar.DeInit();
            healthBar = null;
        }
        if (team != null)
        {
            team = null;
        }
        enemy = null;
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    protected override void UpdateObstacleLayers()
    {
        // Own obstacles, Ground, and the enemy's tower and other layers all count as blocking for
        // the forward sensor that FastUpdateBehaviour checks. Both team and enemy must be set.
        LayerMask obstacle = team.settings.obstacles;
        obstacle |= LayerMask.GetMask("Ground");
        obstacle |= enemy.settings.tower;
        obstacle |= enemy.settings.other;
        forwardSensor.SetMask(obstacle);
    }

    public void EnableleUnit()
    {
        // PostInit leaves the body Kinematic; the level calls this when the enemy tower is
        // destroyed and the boss is still alive.
        rb.bodyType = RigidbodyType2D.Dynamic;
    }

    public override void PostInit()
    {
        // The offset is scaled by the tower's world scale, so it mirrors for a flipped tower. An
        // offset of (2, 1) on a tower scaled (-1, 1) lands at tower + (-2, 1).
        SetUnitPos((Vector2)team.tower.transform.position + Vector2.Scale(spawnOffset, team.tower.transform.lossyScale));
        rb.bodyType = RigidbodyType2D.Kinematic;
        behaviourEnabled = true;
        actSpawnTime = 0f;
        gameObject.layer = initLayer;
        // DeInit's StopAllCoroutines ends this loop.
        StartCoroutine(AIUpdate());

        if (groundSensor != null)
        {
            // The ground mask is taken from the layers that collide with initLayer, so this must
            // come after the layer assignment above.
            groundSensor.SetMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            grounded = groundSensor.IsOverlapped();
        }

        // settings must be a WizardFireUnitSettings, or each of these casts throws
        // InvalidCastException.
        actMagicDamageMin = ((WizardFireUnitSettings)settings).magicDamageMin;
        actMagicDamageMax = ((WizardFireUnitSettings)settings).magicDamageMax;
        actMagicAtackRate = ((WizardFireUnitSettings)settings).magicAtackRate;
        atackRange = ((WizardFireUnitSettings)settings).atackRange;
        dmgRad = ((WizardFireUnitSettings)settings).dmgRad;

        attackFilter.useLayerMask = true;
        attackFilter.layerMask = enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
        prevGrounded = grounded;
        isLanded = grounded;
        UpdateObstacleLayers();
        actHealth = settings.health;
        actAtackDamageMin = settings.atackDamageMin;
        actAtackDamageMax = settings.atackDamageMax;
        actAtackRate = settings.atackRate;
        actMoveSpeed = settings.moveSpeed;
        actArmor = settings.armor;
        actAvoidence = settings.avoidence;
        death = false;
        attacks = false;
        jumpPreparation = false;
        OrientTo(enemy.GetTarget().position);
        Move(0);
        gameObject.SetActive(true);
        // canAttack is enabled last, after every value the attack code reads has been set.
        canAttack = true;
    }

    /// <summary>
    /// Jump, JumpToPoint, PrepareJump, LockUnit and UnlockUnit all have empty bodies, so calling
    /// them has no effect on this unit.
    /// </summary>
    public override void Jump(float jumpForce01)
    {
        
    }

    public override void JumpToPoint(Vector2 point)
    {
        
    }

    public override void PrepareJump(float jumpForce01)
    {

    }


    public override void LockUnit()
    {

    }

    public override void UnlockUnit()
    {
        
    }
}
