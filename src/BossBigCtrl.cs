/*
 * Drives a boss whose behaviour grows with a state number set from outside. In state 0 it walks to
 * random points over one ground area and hits whatever its attack collider touches. Above 0 it
 * also jumps and slams on landing, and it roams a second area or heads for the opposing tower.
 * Above 1 a timed area attack also fires. The update methods share the target point, the hit
 * counter and two cooldown timers that Update advances, and PostInit must run first because it
 * sets the layer filter that every overlap query uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossBigCtrl : UnitController
{
    /// <summary>
    /// DeInit moves the object to this layer; PostInit applies initLayer, which also sets the
    /// ground sensor's collision mask.
    /// </summary>
    public int deinitLayer;
    public int initLayer;

    /// <summary>
    /// The x bounds of the first area give roaming points in state 0. The second area plays that
    /// role in higher states and is also queried for enemies standing in it.
    /// </summary>
    public Collider2D lvlOnGroundColl1;
    public Collider2D lvlOnGroundColl2;

    public Collider2D attackCollider;
    public Collider2D attack2Collider;
    public Collider2D jumpColl;

    /// <summary>
    /// The landing slam rolls one value from this range and deals it to each damagable inside
    /// attack2Collider.
    /// </summary>
    public float jumpDmgMin;
    public float jumpDmgMax;

    public float atack2DmgMin;
    public float atack2DmgMax;

    /// <summary>
    /// Cooldown limits in seconds; the act* fields below count up toward them in Update.
    /// </summary>
    public float atack2Time;
    public float jumpTime;

    private float actAtack2Time;
    private float actJumpTime;

    /// <summary>
    /// Roaming only rewrites x, while the tower case in UpdateTarget replaces both coordinates.
    /// </summary>
    private Vector2 targ = Vector2.zero;

    private int stateNum;
    /// <summary>
    /// Melee hits since the last new roaming point; more than three forces a new point.
    /// </summary>
    private int attackCnt;

    private ContactFilter2D attackFilter = new ContactFilter2D();
    /// <summary>
    /// The attack, jump, landing and area queries all share this buffer, so each query overwrites
    /// the last one and reports at most ten colliders.
    /// </summary>
    private Collider2D[] hitsBuf = new Collider2D[10];

    

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();

        if (!behaviourEnabled)
        {
            return;
        }

        // Stands still while something blocks the way or while grounded before isLanded is set.
        if (forwardObstacle || (!isLanded && grounded))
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
            return;

        base.UpdateBehaviour();

        // Refreshes the target before a melee check so the boss keeps facing its roaming point.
        if (canAttack && !jumpPreparation)
        {
            UpdateTarget();
            if (attackCollider.OverlapCollider(attackFilter, hitsBuf) > 0)
            {
                // Only the first overlapped collider is tried; if it has no IDamagable, no hit
                // happens this frame.
                atackedEnemy = hitsBuf[0].GetComponent<IDamagable>();

                if (atackedEnemy != null)
                {
                    attackCnt++;
                    Atack(atackedEnemy, Random.Range(actAtackDamageMin, actAtackDamageMax));
                    return;
                }
            }

            atackedEnemy = null;
        }
        
        // While no attack animation runs, the area attack takes priority over jumping. With
        // atack2Time 5 it fires once the timer reaches 5, and that can only happen in state 2 or
        // above.
        if(!attacks)
        {
            if(actAtack2Time >= atack2Time)
            {
                Atack2(Random.Range(atack2DmgMin, atack2DmgMax));
                return;
            }
            else if(!lockMovements)
            {
                if (stateNum > 0 && canJump && actJumpTime >= jumpTime)
                {
                    // A jump also needs at least one enemy inside jumpColl.
                    if (jumpColl.OverlapCollider(attackFilter, hitsBuf) > 0)
                        Jump(1);
                }
            }
            }
    }

    public void SetState(int num)
    {
        stateNum = num;
    }

    /// <summary>
    /// A new random x is drawn when the boss has hit more than three times, is within 0.3 of the
    /// goal, or is blocked. The do-while rejects points closer than 2 units (4 in higher states),
    /// so from x 10 a draw of 11 is retried and 13 is kept.
    /// </summary>
    private void UpdateTarget()
    {
        float distToTarg = Mathf.Abs(transform.position.x - targ.x);
        if (stateNum == 0)
        {
            if (attackCnt > 3 || distToTarg < 0.3f || forwardObstacle)
            {
                float xTarg = 0;
                do
                {
                    xTarg = Random.Range(lvlOnGroundColl1.bounds.min.x, lvlOnGroundColl1.bounds.max.x);
                } while (Mathf.Abs(xTarg - transform.position.x) < 2f);
                targ.x = xTarg;
                attackCnt = 0;
            }
        }
        else if(stateNum > 0)
        {
            Collider2D[] hit = new Collider2D[1];
            // The second area is used only while an enemy stands in it and movement is unlocked;
            // otherwise the boss heads for the opposing tower.
            if (lvlOnGroundColl2.OverlapCollider(attackFilter, hit) > 0 && !lockMovements)
            {
                if (attackCnt > 3 || distToTarg < 0.3f || forwardObstacle)
                {
                    float xTarg = 0;
                    do
                    {
                        xTarg = Random.Range(lvlOnGroundColl2.bounds.min.x, lvlOnGroundColl2.bounds.max.x);
                    } while (Mathf.Abs(xTarg - transform.position.x) < 4f);
                    targ.x = xTarg;
                    attackCnt = 0;
                }
            }
            else
            {
                targ = enemy.tower.transform.position;
            }
        }

        OrientTo(targ);
    }

    private IDamagable GetNearstEnemy(Vector2 position, float range, List<UnitController> units)
    {
        float dist, minDist = float.MaxValue;
        IDamagable targ = null;
        foreach (UnitController uc in units)
        {
            if (!uc.IsActive())
                continue;

            Vector2 dif = (Vector2)uc.transform.position - position;
            dist = dif.magnitude;
            if (dist < range)
            {
                if (dist < minDist)
                {
                    minDist = dist;
                    targ = uc;
                }
            }
        }

        return targ;
    }

    public override void Jump(float jumpForce01)
    {
        base.Jump(jumpForce01);
        // Each jump restarts the jump cooldown.
        actJumpTime = 0;
    }

    protected override void Landed()
    {
        base.Landed();
        // One roll per landing is shared by every target hit.
        float dmg = Random.Range(jumpDmgMin, jumpDmgMax);
        int cnt = attack2Collider.OverlapCollider(attackFilter, hitsBuf);
        for (int i = 0; i < cnt; i++)
        {
            IDamagable dmgbl = hitsBuf[i].GetComponent<IDamagable>();
            if (dmgbl != null)
                dmgbl.Damage(dmg);
        }
    }

    protected override void Update()
    {
        if (behaviourEnabled)
        {
            // The area timer runs only in state 2 and above, and the jump timer only in state 1
            // and above with movement unlocked. Both stop at their limits and drop to zero while
            // behaviour is disabled.
            if (stateNum > 1 && actAtack2Time < atack2Time)
                actAtack2Time += Time.deltaTime;
            if (lockMovements == false && stateNum > 0 &&  actJumpTime < jumpTime)
                actJumpTime += Time.deltaTime;
        }
        else
        {
            actAtack2Time = 0;
            actJumpTime = 0;
        }

        base.Update();
    }

    /// <summary>
    /// The caller rolls the damage before the animation, but it is applied only in the animation
    /// callback, to each damagable then inside attack2Collider. Clearing attacks there lets
    /// UpdateBehaviour choose a next action.
    /// </summary>
    protected void Atack2(float damage)
    {
        if (!behaviourEnabled)
            return;

        canAttack = false;
        attacks = true;
        actAtack2Time = 0;

        StartCoroutine(AtackRateUpdate(actAtackRate));

        (unitAnim as UnitAnimation.BossBigAnim).Atack2(() =>
        {
            attacks = false;

            int cnt = attack2Collider.OverlapCollider(attackFilter, hitsBuf);

            for (int i = 0; i < cnt; i++)
            {
                if (hitsBuf[i] != null)
                {
                    var dmgblt = hitsBuf[i].GetComponent<IDamagable>();
                    if (dmgblt != null)
                        dmgblt.Damage(damage);
                }
            }
        });
    }

    /// <summary>
    /// The death flag makes repeat calls do nothing. Behaviour stops at once, and only after the
    /// death animation ends is Lvl20Controller told of the kill and the unit deinitialised.
    /// </summary>
    public override void Die()
    {
        if (!death)
        {
            attacks = false;
            jumpPreparation = false;
            behaviourEnabled = false;
            Move(0);
            death = true;
            CallDeathEvt();
            gameObject.layer = LayerMask.NameToLayer("DeadUnit");
            unitAnim.Die(() =>
            {
                (BaseGameController.inst as Lvl20Controller).BoosKilled();
                DeInit();
            });
        }
    }

    public override void DeInit()
    {
        // The initilized flag makes this run once per initialisation.
        if (initilized)
        {
            initilized = false;

            gameObject.layer = deinitLayer;

            if (targetDamagable != null)
            {
                targetDamagable.OnDeadEvtUnReg(TargetDeath);
                targetDamagable = null;
            }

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
    }

    protected override void UpdateObstacleLayers()
    {
        LayerMask mask = team.settings.obstacles;
        // Because the opposing tower layers count as obstacles, reaching the tower also halts
        // movement in FastUpdateBehaviour.
        mask |=  LayerMask.GetMask("Ground") | enemy.settings.tower | enemy.settings.other;
        forwardSensor.SetMask(mask);
    }

    public override void PostInit()
    {
        // The offset is scaled by the tower's lossyScale, so a scale of (-1, 1) turns an offset of
        // (2, 1) into (-2, 1).
        transform.position = (Vector2)team.tower.transform.position + Vector2.Scale(spawnOffset, team.tower.transform.lossyScale);
        actAtack2Time = 0;
        actJumpTime = 0;
        stateNum = 0;

        // Behaviour stays off while sensors, the enemy layer filter and stats are reset, and is
        // switched on once they are ready.
        behaviourEnabled = false;
        gameObject.layer = initLayer;

        if (groundSensor != null)
        {
            groundSensor.SetMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            grounded = groundSensor.IsOverlapped();
        }

        attackFilter.useLayerMask = true;
        attackFilter.layerMask = enemy.settings.units| enemy.settings.tower| enemy.settings.other | enemy.settings.watchTower;
        prevGrounded = grounded;
        isLanded = grounded;
        StartCoroutine(AIUpdate());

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
        behaviourEnabled = true;
        gameObject.SetActive(true);
        canAttack = true;

        // First roaming point, drawn at least 2 units from the spawn x as in state 0.
        float xTarg = 0;
        do
        {
            xTarg = Random.Range(lvlOnGroundColl1.bounds.min.x, lvlOnGroundColl1.bounds.max.x);
        } while (Mathf.Abs(xTarg - transform.position.x) < 2f);

        targ.x = xTarg;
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
