/*
 * Drives the giant melee unit. Each fast tick it walks toward targetDirection unless something
 * blocks it ahead or it is grounded but not yet landed. Each regular tick, when it can attack, it
 * checks its attack collider for an enemy and hits it with random damage; otherwise it turns
 * toward the enemy target. PostInit builds the attack filter from the enemy team's layers, so that
 * team must be set first. Jumps are capped, and the obstacle mask grows once landed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MessagePack;

public class OrkGiantUnitCtrl : UnitController {
    [Space(5f)]
    [Header("Giant Values")]
    public Collider2D attackCollider;

    private ContactFilter2D attackFilter;
    /// <summary>
    /// One slot, so only the first overlapping collider is considered, and the array is reused
    /// instead of allocated each check.
    /// </summary>
    private Collider2D[] hitsBuf = new Collider2D[1];

    protected override void FastUpdateBehaviour() {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled) return;
        if (forwardObstacle || (!isLanded && grounded)) {
            Move(0);
        } else {
            Move(targetDirection);
        }
    }

    protected override void UpdateBehaviour() {
        base.UpdateBehaviour();
        if (!behaviourEnabled) return;
        if (canAttack && isLanded && !jumpPreparation) {
            if (attackCollider.OverlapCollider(attackFilter, hitsBuf) > 0) {
                atackedEnemy = hitsBuf[0].GetComponent<IDamagable>();
                if (atackedEnemy != null) {
                    Atack(atackedEnemy, Random.Range(actAtackDamageMin, actAtackDamageMax));
                    return;
                }
            }
            // Reached when nothing overlaps or the hit object has no IDamagable.
            atackedEnemy = null;
            OrientTo(enemy.GetTarget().position);
        }
    }

    public override void Jump(float jumpForce01) {
        // Any leftover jump count drops to 1, and force is limited to 0 through 0.5.
        if (jumpCnt > 0)
            jumpCnt = 1;
        jumpForce01 = Mathf.Clamp(jumpForce01, 0f, 0.5f);
        base.Jump(jumpForce01);
    }

    protected override void SettingsChanged() {
        base.SettingsChanged();
    }

    private IEnumerator IgnoreCollisionFix() {
        yield return new WaitForEndOfFrame();
    }

    public override void PostInit() {
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());
        attackFilter.useLayerMask = true;
        attackFilter.layerMask = enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
        base.PostInit();
    }

    protected override void UpdateObstacleLayers() {
        LayerMask mask = enemy.settings.units | team.settings.obstacles;
        // Ground and enemy structures block only after landing; while airborne only enemy units
        // and team obstacles stop it.
        if (isLanded) mask |= LayerMask.GetMask("Ground") | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
        forwardSensor.SetMask(mask);
    }
}
