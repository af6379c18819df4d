/*
 * Runs an archer unit that walks toward its target direction. It fights in melee when something
 * overlaps its close-attack collider, and otherwise shoots arrows at enemies inside a parabolic
 * range, falling back to the enemy tower. UpdateBehaviour first tries capture, then heal or melee
 * on the overlapped collider, and only when none of these returns does it pick a target with
 * GetRangeTarget and call RangeAtack. RangeAtack sets reloading, which holds movement at zero,
 * clears canAttack, sends a network event when a net object exists and starts the rate coroutine.
 * The arrow itself is taken from the pool inside the animation callback. AtackReloaded sets
 * reloadedFixer, and the next update that finds no target clears reloading, broadcasts Reloaded
 * and faces the enemy target; peers replay both events through SpecEvent.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MessagePack;

public class ArcherUnitCtrl : UnitController
{
    /// <summary>
    /// Copied from ArcherUnitSettings in PostInit and SettingsChanged; each shot rolls its damage
    /// with Random.Range between min and max, and the rate is handed to AtackRateUpdate.
    /// </summary>
    [Space(5)][Header("Archer Values")]
    public float actRangeDamageMin;
    public float actRangeDamageMax;
    public float actRangeAtackRate;

    /// <summary>
    /// Its inst supplies the "Arrow" object fetched in the RangeAtack animation callback.
    /// </summary>
    public PoolSet projectilePool;


    /// <summary>
    /// Overlapped against hitFilter; because hitsBuf holds one slot, only the first collider found
    /// is ever handled.
    /// </summary>
    public Collider2D closeAttackCollider;


    /// <summary>
    /// x scales the quadratic term and y is the height at zero horizontal offset in IsInRange.
    /// </summary>
    public Vector2 rangeParabola;

    /// <summary>
    /// While true, FastUpdateBehaviour moves with 0; cleared by the no-target pass in
    /// UpdateBehaviour, by ReloadedEvt and by Jump.
    /// </summary>
    bool reloading; //target lock
    /// <summary>
    /// Consumed once in the no-target branch, so the reset and its Reloaded network event happen
    /// once per reload rather than every update.
    /// </summary>
    bool reloadedFixer;//is reloaded and target lost may occuire;
    /// <summary>
    /// Stays a default filter until PostInit sets its layer mask.
    /// </summary>
    ContactFilter2D hitFilter = new ContactFilter2D();
    Collider2D[] hitsBuf = new Collider2D[1];
    protected override void FastUpdateBehaviour()
    {
        // The base update still runs when behaviour is disabled; only the movement below is
        // skipped.
        base.FastUpdateBehaviour();

       
        if (!behaviourEnabled) return;
        // Grounded but not yet landed, reloading, or blocked ahead all stop the unit in place.
        if ((!isLanded && grounded) || reloading || forwardObstacle) Move(0);
        else
            Move(targetDirection);
    }
    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
       
       
        // For local shots canAttack stays false from RangeAtack until the rate coroutine ends, so
        // this gate also paces attacks.
        if (canAttack && isLanded && !jumpPreparation)
        {
            //handle close combat
            if (closeAttackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
            {
                ICapturable capt = hitsBuf[0].GetComponent<ICapturable>();
                if (capt!=null)
                { 
                    // A successful capture ends the update, so it takes priority over healing and
                    // hitting.
                    if (TryCapture(capt, false))
                        return;
                }

                IDamagable hit = hitsBuf[0].GetComponent<IDamagable>();
                if (hit != null)
                {
                    Team hitTeam = hit.GetTeam();
                    // Any team other than the enemy counts as friendly here, and the heal amount
                    // uses the melee damage range.
                    if (hitTeam != enemy && hit.IsRepairable() && !lockUnit)
                    {
                        //heal friend
                        Heal(hit, UnityEngine.Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                    else if (hitTeam != team)
                    {
                        //atack 
                        atackedEnemy = hit;
                        // Reached for any non-own team that was not healed, so a locked unit
                        // attacks even repairable friends of other teams.
                        Atack(hit, UnityEngine.Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                }
            }
            // Passing the current target lets GetRangeTarget keep it while it stays valid instead
            // of switching to a nearer one.
            atackedEnemy = GetRangeTarget(atackedEnemy);
            if (atackedEnemy != null)
            {
                Transform target = atackedEnemy.GetComp<Transform>();
                RangeAtack(target, atackedEnemy, UnityEngine.Random.Range(actRangeDamageMin, actRangeDamageMax));

            }
            else //nothing to atack,( end behaviour) 
            {
                if (reloadedFixer)
                {
                    reloadedFixer = false;

                    // With no netObj the game runs offline and no event is sent.
                    if (netObj != null)
                        ReloadedEvtSend();

                    reloading = false;
                    atackedEnemy = null;
                    OrientTo(enemy.GetTarget().position);
                }
            }
        }
    }

    public override void Jump(float jumpForce01)
    {
        // Clears the reload lock so the unit is not held still after jumping mid-reload.
        reloading = false;
        base.Jump(jumpForce01);
    }
    //deltaPos in project space local: x size / 2 (coord 0 in middle)
    bool IsInRange(Vector2 deltaPos)
    {
        // Example: rangeParabola (-0.1, 5) and deltaPos.x 10 give 0.5*100*-0.1+5 = 0, so a target
        // 10 units away must lie below the archer; at x 0 the limit is 5. The test is symmetric in
        // x.
        float limitHeight = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
        return deltaPos.y < limitHeight;
    }
    /// <summary>
    /// Order of choice: the previous target if it is still enemy, active and in range; else the
    /// nearest active in-range enemy unit; else the tower if it can be damaged distantly and is in
    /// range; else null.
    /// </summary>
    IDamagable GetRangeTarget(IDamagable prevTarget)
    {
        //AtackableUnitsList<k> - registered units;
        List<UnitController> enemyUnits = enemy.units;
        UnitController target = null;
        IDamagable ret = null;
        if (enemyUnits.Count > 0)
        {
            UnitController prev = null;
            if (prevTarget != null)
                prev = prevTarget.GetComp<UnitController>();

            //same as previous
            if (prev != null)
            {
                // A previous target that changed team, deactivated or left range is dropped and
                // the full search runs.
                if (prev.team == enemy && prev.IsActive())
                {
                    Vector2 deltaPos = prev.transform.position - transform.position;
                    if (IsInRange(deltaPos))
                        target = prev;
                    else prev = null;
                }
                else prev = null;
            }

            //find nearest target
            if (target == null)
            {
                float minDist = float.MaxValue;
                foreach (UnitController unit in enemyUnits)
                {
                    // dead target nepravilno registered 
                    if (!unit.IsActive()) continue;

                    Vector2 deltaPos = unit.transform.position - transform.position;
                    if (IsInRange(deltaPos))
                    {
                        float dist = deltaPos.magnitude;
                        if (dist < minDist)
                        {
                            // The division comes after the comparison, so it only lowers the bar
                            // later units must beat: ground at 8 then flying at 6 stores 0.6, and
                            // a later ground unit at 1 is not picked.
                            if (unit.settings.flying) dist = dist / 10f;
                            minDist = dist;
                            target = unit;
                        }
                    }


                }
            }
        }

        //get castle if no one unit enemy
        if (target == null)
        {
            // The tower is considered only when no unit qualified.
            if (enemy.tower.canBeDamagedDistantly)
            {
                Vector2 deltaPos = enemy.tower.transform.position - transform.position;
                if (IsInRange(deltaPos))
                {

                    ret = enemy.tower;
                }
            }
        }
        else
        {
            ret = target;
        }
        return ret;

    }
    protected override void AtackReloaded()
    {
        reloadedFixer = true;
        // Clearing the target makes the next GetRangeTarget search from scratch.
        atackedEnemy = null;
        base.AtackReloaded();
    }
    /// <summary>
    /// With net false this is a local shot: it returns when behaviour is disabled, or when a
    /// realtime session exists and this is not the local player's team, so only the owner starts
    /// shots and peers replay them with net true, skipping the cooldown and event.
    /// </summary>
    protected void RangeAtack(Transform target, IDamagable unit, float damage, bool net = false)
    {
        //if auth player and bot - exit (bot return on player if)
        if (!net && (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)))
            return;

        reloading = true;
        attacks = true;
        Vector2 trgPos = target.position;
        OrientTo(trgPos);
        if (!net)
        {
            canAttack = false;
            if (netObj != null)
            { RangeAtackEvtSend(unit, damage); }
            // fire rate control 
            StartCoroutine(AtackRateUpdate(actRangeAtackRate));
        }


        ((UnitAnimation.ArcherUnitAnim)unitAnim).RangeAtack(target, () =>
        {
            attacks = false;
            ArrowCtrl arrow = projectilePool.inst.GetObject("Arrow").GetComp<ArrowCtrl>();
            // Units below level 3 shoot a higher arc (0.33) than higher levels (0.15).
            arrow.curveKoef = settings.level < 3 ? 0.33f : 0.15f;
            arrow.Launch(((UnitAnimation.ArcherUnitAnim)unitAnim).GetBowPosition(), unit, damage);
            //after close combat orient lost if enemies is close // return orient on castle if lost
            if(!lockUnit)
                OrientTo(enemy.GetTarget().position);
        });

    }
    /// <summary>
    /// The target is identified for peers by its NetObject spawnerKey and id; a target without
    /// NetObject only logs an error and nothing is sent.
    /// </summary>
    void RangeAtackEvtSend(IDamagable unit, float damage)
    {
        GameObject go = unit.GetGameObject();
        NetObject hitNetObj = go.GetComponent<NetObject>();
        if (hitNetObj != null)
        {
            ArcherAtackEvtClass atackDat =
                new ArcherAtackEvtClass()
                {
                    dmg = damage,
                    spawnerId = hitNetObj.spawnerKey,
                    netId = hitNetObj.id                    
                };
            netObj.SendEvent((int)ArcherNetEvents.RangeAtackEvt, MessagePackSerializer.Serialize(atackDat));
        }
        else
        {
            Debug.LogError("Object " + go.name + " not contain netObject");
        }

    }
    void RangeAtackEvt(ArcherAtackEvtClass atackData)
    {
        // A missing object usually means the target died before the event arrived, so the shot is
        // skipped.
        NetObject hitNetObj = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
        if (hitNetObj != null)
        {
            IDamagable unit = hitNetObj.GetComponent<IDamagable>();
            RangeAtack(hitNetObj.transform, unit, atackData.dmg, true);
        }
        else
        {
            Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId +
                " probably its already death");
        }
    }
    void ReloadedEvtSend()
    {
        // The payload byte is never read by ReloadedEvt; only the event index matters.
        byte[] data = new byte[1];
        netObj.SendEvent((int)ArcherNetEvents.Reloaded, data);
    }
    /// <summary>
    /// Mirrors the local reload reset on peers, but sets reloadedFixer instead of clearing it.
    /// </summary>
    void ReloadedEvt()
    {
        reloadedFixer = true;
        reloading = false;
        atackedEnemy = null;
        OrientTo(enemy.GetTarget().position);
    }
    IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();
    }
    protected override void SettingsChanged()
    {
        base.SettingsChanged();
        // The cast throws if the assigned settings are not ArcherUnitSettings.
        ArcherUnitSettings arset = (ArcherUnitSettings)settings;
        actRangeDamageMin = arset.rangeDamageMin;
        actRangeDamageMax = arset.rangeDamageMax;
        actRangeAtackRate = arset.rangeAtackRate;
    }
    public override void PostInit()
    {
        reloadedFixer = true;
        reloading = false;
        atackedEnemy = null;
           
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());
        hitFilter.useLayerMask = true;
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
        // Reads enemy.settings, so enemy must be assigned before PostInit; the neutral watch tower
        // layer is OR-ed with the enemy's unit, tower, other and watch tower layers.
        hitFilter.layerMask |= enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
        base.PostInit();
        ArcherUnitSettings arset = (ArcherUnitSettings)settings;
        actRangeDamageMin = arset.rangeDamageMin;
        actRangeDamageMax = arset.rangeDamageMax;
        actRangeAtackRate = arset.rangeAtackRate;

    }

    /// <summary>
    /// Archer events are handled here; every other index goes to the base controller.
    /// </summary>
    protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            case (int)ArcherNetEvents.RangeAtackEvt:
                ArcherAtackEvtClass data = MessagePackSerializer.Deserialize<ArcherAtackEvtClass>(evtData);
                RangeAtackEvt(data);
                break;
            case (int)ArcherNetEvents.Reloaded:
                ReloadedEvt();

                break;
            default:
                base.SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }

    }
    /// <summary>
    /// Keys are explicit strings, so both peers must use the same keys for the attack event to
    /// deserialize.
    /// </summary>
    [MessagePackObject(false)]
    public class ArcherAtackEvtClass
    {
        [Key("0")]
        public float dmg;
        [Key("1")]
        public string spawnerId;
        [Key("2")]
        public string netId;
    }
}
