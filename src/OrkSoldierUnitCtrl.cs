/*
 * Drives a melee ork soldier on top of UnitController: FastUpdateBehaviour handles walking, and
 * UpdateBehaviour picks one action per tick against the first collider touching attackCollider.
 * That hit is captured if possible, otherwise healed when it is a repairable non-enemy, otherwise
 * attacked when it belongs to another team. If none of these happens, the soldier turns toward the
 * enemy's target. PostInit must run before UpdateBehaviour because it fills the hit filter's layer
 * mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrkSoldierUnitCtrl : UnitController
{
    [Space(5)]
    [Header("Soldier Values")]
    public Collider2D[] bodyCollider;
    public Collider2D attackCollider;

    private ContactFilter2D hitFilter = new ContactFilter2D();
    private ContactFilter2D allFilter = new ContactFilter2D();
    /// <summary>
    /// Single-slot buffer: OverlapCollider stores at most one result, so only one overlapping
    /// collider is examined per update, and nothing is allocated per frame.
    /// </summary>
    private Collider2D[] hitsBuf = new Collider2D[1];

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled)
            return;
        // Halts while something blocks the way ahead, or while grounded but isLanded is still
        // false; otherwise walks in targetDirection.
        if (forwardObstacle || (!isLanded && grounded) )
        {
            Move(0);
        }
        else
            Move(targetDirection);
    }


    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        if (!behaviourEnabled)
            return;
        if (canAttack && isLanded && !jumpPreparation)
        {
            if (attackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
            {
                var capturable = hitsBuf[0].GetComponent<ICapturable>();
                if (capturable != null)
                {
                    if (TryCapture(capturable, false))
                        return;
                }
                var damagable = hitsBuf[0].GetComponent<IDamagable>();
                if (damagable != null)
                {
                    var otherTeam = damagable.GetTeam();
                    // Example: a non-enemy repairable hit with the unit unlocked is healed. An
                    // enemy, or a non-repairable neutral, falls through to the attack branch. An
                    // own-team non-repairable hit gets neither and ends at OrientTo.
                    if (otherTeam != enemy && damagable.IsRepairable() && !lockUnit)
                    {
                        Heal(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                    else if (otherTeam != team)
                    {
                        atackedEnemy = damagable;
                        Atack(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                }
            }

            OrientTo(enemy.GetTarget().position);
        }
    }

    private void BodyType(bool val)
    {
        bodyCollider[0].enabled = !val;
        bodyCollider[1].enabled = val;
    }

    private IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();

    }

    public override void PostInit()
    {
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());

        hitFilter.useLayerMask = true;
        // Neutral watch towers plus the enemy's unit, tower, other and watch-tower layers;
        // own-team layers are left out, so own units are never returned by the overlap.
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
        hitFilter.layerMask |= enemy.settings.units |
            enemy.settings.tower |
            enemy.settings.other |
            enemy.settings.watchTower;

        allFilter.useLayerMask = true;
        allFilter.layerMask =   team.settings.GetAll() |
            enemy.settings.GetAll();

        base.PostInit();
    }

}
