/*
 * Drives a flying unit that cruises toward its enemy while holding flyHeight. Once it picks up an
 * enemy unit, or failing that the enemy tower, within atackRad, it flies straight at that target's
 * collider centre. On arrival it deals one damage roll and dies. UpdateBehaviour chooses the
 * target; Update moves the unit every frame by setting its position from velocity.
 * prevTargetDamagable, compared each frame, cancels the attack animation once the target is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnitAnimation;
using UnityEngine;

public class EyeUnitCtrl : UnitController
{
    [Space(5f)]
    [Header("Eye Values")]
    public int layer;
    public float flyHeight;
    public float atackRad;
    public float atackSpeed;
    private Collider2D targetColl;
    private IDamagable prevTargetDamagable;

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled)
        {
            return;
        }
        if (forwardObstacle)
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
        base.UpdateBehaviour();
        if (canAttack)
        {
            if (targetDamagable == null)
            {
                List<UnitController> units = enemy.units;
                atackedEnemy = null;
                if (units.Count > 0)
                {
                    // The first active unit inside atackRad wins, in list order, rather than the
                    // nearest one.
                    foreach (UnitController unit in units)
                    {
                        if (!unit.IsActive())
                        {
                            continue;
                        }
                        float enemyDist = Vector2.Distance(unit.transform.position, transform.position);
                        if (enemyDist < atackRad)
                        {
                            atackedEnemy = unit;
                            break;
                        }
                    }
                }
                // The tower is considered only when no unit qualified.
                if (atackedEnemy == null && enemy.tower.IsActive())
                {
                    float enemyDist = Vector2.Distance(enemy.tower.transform.position, transform.position);
                    if (enemyDist < atackRad)
                    {
                        atackedEnemy = enemy.tower;
                    }
                }

                if (atackedEnemy != null)
                {
                    AtackEnemy(atackedEnemy);
                }
                else
                {
                    OrientTo(enemy.GetTarget().position);
                }
            }
        }
    }

    private void AtackEnemy(IDamagable unit)
    {
        targetDamagable = unit;
        targetColl = targetDamagable.GetComp<Collider2D>();
        targetDamagable.OnDeadEvtReg(TargetDeath);
        unitAnim.Atack(null);
    }

    protected override void Update()
    {
        // When the target was cleared since the last frame, the pending attack animation is
        // cancelled.
        if (targetDamagable == null && prevTargetDamagable != null)
        {
            ((UnitAnimation.EyeUnitAnim)unitAnim).CancelAtack();
        }
        if (targetDamagable == null)
        {
            SetDirection(moveDirection > 0);
            unitAnim.Walk(1f);
            velocity.x = actMoveSpeed * moveDirection;
            // Vertical speed is proportional to the height error and reverses above flyHeight.
            // With actMoveSpeed 2, flyHeight 5 and y 4, vy = 2·2·(5−4)/5 = 0.8. flyHeight must be
            // non-zero.
            velocity.y = actMoveSpeed * 2f * (flyHeight - transform.position.y) / flyHeight;
        }
        else
        {
            Vector2 targetPoint = targetColl.bounds.center;
            Vector2 tDir = targetPoint - (Vector2)transform.position;
            float tDis = tDir.magnitude;
            velocity = tDir.normalized * atackSpeed;
            SetDirection(velocity.x > 0f);
            // The eye arrives when the remaining distance is below one frame's travel, which
            // avoids overshooting. At atackSpeed 10 and 60 fps the threshold is about 0.167.
            if (tDis < atackSpeed * Time.deltaTime)
            {
                SetUnitPos(targetPoint);
                targetDamagable.Damage(Random.Range(actAtackDamageMin, actAtackDamageMax));
                atackedEnemy = null;
                targetDamagable = null;
                // The eye dies immediately after hitting, and the return skips the final position
                // update.
                Die();
                return;
            }
        }
        SetUnitPos((Vector2)transform.position + velocity * Time.deltaTime);
        prevTargetDamagable = targetDamagable;
    }

    public override void LockUnit()
    {
        lockUnit = true;
        // Locking moves the eye to the first layer in the team's watchTower mask and sets its body
        // type to Kinematic; unlocking restores the first units layer.
        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.watchTower);
        rb.bodyType = RigidbodyType2D.Kinematic;
    }

    public override void UnlockUnit()
    {
        lockUnit = false;
        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.units);
    }

    public override void Jump(float jumpForce01)
    {

    }

    protected override void AtackReloaded()
    {
        OrientTo(enemy.GetTarget().position);
        base.AtackReloaded();
    }

    private void ReloadedEvtSend()
    {
        byte[] data = new byte[1];
        netObj.SendEvent(21, data, false);
    }

    private void ReloadedEvt()
    {
        OrientTo(enemy.GetTarget().position);
    }

    private IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();
    }

    public override void PostInit()
    {
        atackedEnemy = null;
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());
        // The layer is assigned after base.PostInit, so it overrides whatever layer the base
        // assigns.
        base.PostInit();
        gameObject.layer = layer;
        ((UnitAnimation.EyeUnitAnim)unitAnim).AnimatorRandOffset();
    }
}
