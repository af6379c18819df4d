/*
 * Drives a melee unit that captures, repairs or attacks the first object in its attack collider
 * and otherwise turns toward the enemy target. It switches its animation into attack mode when it
 * engages and back out once the collider is empty. PostInit builds the hit filter from enemy and
 * neutral watch tower layers and starts it out of attack mode.
 */
using UnityEngine;

public class SoldierUnitCtrl : UnitController
{
    [Space(5)]
    [Header("Soldier Values")]
    public Collider2D attackCollider;
    
    private ContactFilter2D hitFilter = new ContactFilter2D();
    
    private Collider2D[] hitsBuf = new Collider2D[1];
    
    
    
    
    
    /// <summary>
    /// The unit stands still against an obstacle or while it is grounded but not yet landed.
    /// </summary>
    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        
        if (!behaviourEnabled)
            return;

        if (forwardObstacle || !isLanded && grounded)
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

        if (!behaviourEnabled)
            return;

        
        if (canAttack && isLanded && !jumpPreparation)
        {

            if (attackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
            {
                ICapturable capturable = hitsBuf[0].GetComponent<ICapturable>();
                if (capturable != null && TryCapture(capturable))
                    return;

                IDamagable damagable = hitsBuf[0].GetComponent<IDamagable>();
                if (damagable != null)
                {
                    Team hitTeam = damagable.GetTeam();
                
                    // A repairable object that is not the enemy's is repaired rather than
                    // attacked.
                    if (hitTeam != enemy && damagable.IsRepairable() && !lockUnit)
                    {
                        (unitAnim as UnitAnimation.SoldierUnitAnim).ChangeAtackMode(true);
                        Heal(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                    if (hitTeam != team)
                    {
                        atackedEnemy = damagable;
                        (unitAnim as UnitAnimation.SoldierUnitAnim).ChangeAtackMode(true);
                        Atack(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                }
                
                
            }
            else if ((unitAnim as UnitAnimation.SoldierUnitAnim).atackMode)
            {
                (unitAnim as UnitAnimation.SoldierUnitAnim).ChangeAtackMode(false);
            }


            // Reached when nothing was handled this update, including when the collider touched
            // something that could not be captured or damaged.
            OrientTo(enemy.GetTarget().position);
        }

    }







    public override void PostInit()
    {
        gameObject.SetActive(true);
        
        hitFilter.useLayerMask = true;
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower") | enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
        
        (unitAnim as UnitAnimation.SoldierUnitAnim).ChangeAtackMode(false);
        
        base.PostInit();
    }
}
