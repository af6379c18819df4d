/*
 * Controls a weak melee ork. It walks unless blocked or not yet landed, and on each ready update
 * it acts on the first collider overlapping attackCollider: it captures it, heals a repairable
 * non-enemy, or attacks another team, and otherwise faces the enemy's target. PostInit builds the
 * hit filter from neutral watch towers and enemy layers before UpdateBehaviour can use it.
 */
using UnityEngine;

public class OrkWeakUnitCtrl : UnitController
{
    [Space(5)]
    [Header("Weak Values")]
    public Collider2D bodyCollider;
    public Collider2D attackCollider;

    private ContactFilter2D hitFilter = new ContactFilter2D();
    /// <summary>
    /// Holds one result, so only the first overlapping collider is considered each update.
    /// </summary>
    private Collider2D[] hitsBuf = new Collider2D[1];

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled)
            return;
        if (forwardObstacle || (!isLanded && grounded))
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

    public override void PostInit()
    {
        gameObject.SetActive(true);

        hitFilter.useLayerMask = true;
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
        hitFilter.layerMask |= enemy.settings.units |
            enemy.settings.tower |
            enemy.settings.other |
            enemy.settings.watchTower;

        base.PostInit();
        // After base initialization the unit is moved right by a random 0 to 1 units; for example,
        // spawned at x = 3 it ends anywhere from 3 to 4, both ends included for the float
        // Random.Range.
        var pos = transform.position;
        pos.x += Random.Range(0f, 1f);
        SetUnitPos(pos);
    }

}
