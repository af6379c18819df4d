/*
 * Drives a healer unit that, each update, first tries to capture, repair or attack whatever its
 * close-range collider touches, and otherwise picks a wounded ally inside a parabolic range and
 * heals it with a pooled magic projectile. FastUpdateBehaviour keeps the unit still while
 * `reloading` is set. MakeHeal sets that flag and starts the heal cooldown, and the next idle
 * update after AtackReloaded clears it. Only the local team's unit starts a heal in a networked
 * session. It sends event 20 with the target's network ids, and event 21 when reloading ends, so
 * remote copies replay both through SpecEvent.
 */
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

public class DruidUnitCtrl : UnitController
{
    /// <summary>
    /// Wire payload for event 20: heal amount plus the spawner key and id that let the receiver
    /// find the target through `SparksNet.rt.GetRtObject`.
    /// </summary>
    [MessagePackObject()]
    public class DruidHealEvtClass
    {
        [Key("0")] public float dmg;
        [Key("1")] public string spawnerId;
        [Key("2")] public string netId;
    }


    /// <summary>
    /// Heal amount range and cooldown, refreshed from DruidUnitSettings in PostInit and
    /// SettingsChanged.
    /// </summary>
    [Space(5)] [Header("Druid Values")] 
    public float actHealDamageMin;
    public float actHealDamageMax;
    public float actHealAtackRate;

    public PoolSet projectilePool;
    
    public Collider2D closeAttackCollider;
    /// <summary>
    /// Coefficients of the range parabola used by IsInRange: `x` scales the squared horizontal
    /// offset and `y` is the height limit directly above or below the unit.
    /// </summary>
    public Vector2 rangeParabola;
    
    
    
    
    
    
    
    
    /// <summary>
    /// Ally healed last time. It is kept as the preferred target while it stays on this team,
    /// active, in range and under 99% health, so the druid does not switch targets every update.
    /// </summary>
    private UnitController prevHealedAlly;

    /// <summary>
    /// Set when a heal starts and cleared once reloading is confirmed. While set,
    /// FastUpdateBehaviour calls Move(0).
    /// </summary>
    private bool reloading = false;

    /// <summary>
    /// Set by AtackReloaded, ReloadedEvt and PostInit. The next idle attack-ready update consumes
    /// it to end reloading, send event 21 and face the enemy target again.
    /// </summary>
    private bool reloadedFixer;
    
    /// <summary>
    /// Projectile created by the animation's magic callback and held at the hand position by
    /// LateUpdate until the animation ends and launches it. It is destroyed if the unit cancels,
    /// deinitialises or dies first.
    /// </summary>
    private DruidMagicCtrl magic;
    
    
    /// <summary>
    /// Layer mask is filled in PostInit with the neutral watch tower layer and the enemy's unit,
    /// tower, other and watch tower layers.
    /// </summary>
    private ContactFilter2D hitFilter = new ContactFilter2D();

    private Collider2D[] hitsBuf = new Collider2D[1];




    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();

        if (!behaviourEnabled)
            return;
        
        // The unit stands still against an obstacle, while it is grounded but not yet landed, or
        // during a heal reload.
        if (forwardObstacle || !isLanded && grounded || reloading)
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

        // Close targets win over healing. A capture, repair or attack returns at once, so neither
        // ally search nor reload handling runs that update.
        if (canAttack && isLanded && !jumpPreparation)
        {
            if (closeAttackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
            {
                ICapturable capti = hitsBuf[0].GetComponent<ICapturable>();
                if (capti != null && TryCapture(capti))
                    return;

                IDamagable dama = hitsBuf[0].GetComponent<IDamagable>();
                if (dama != null)
                {
                    Team hitTeam = dama.GetTeam();
                
                    // A repairable object that is not the enemy's, such as a neutral tower, is
                    // repaired rather than attacked. It uses the normal attack damage range, not
                    // the heal range.
                    if (hitTeam != enemy && dama.IsRepairable() && !lockUnit)
                    {
                        Heal(dama, Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                    if (hitTeam != team)
                    {
                        atackedEnemy = dama;
                        Atack(dama, Random.Range(actAtackDamageMin, actAtackDamageMax));
                        return;
                    }
                }
            }
        
        
        
            List<UnitController> ally = team.units;

            if (ally.Count > 0)
            {

            
                UnitController toHeal = null;

                // Sticky target check: keep the previous ally only if every condition still holds,
                // otherwise forget it and fall back to a fresh search.
                if (prevHealedAlly != null)
                {
                    if (prevHealedAlly.team == team && prevHealedAlly.IsActive())
                    {
                        Vector2 dif = prevHealedAlly.transform.position - transform.position;
                        if (IsInRange(dif) && prevHealedAlly.GetActHealthPercent() < .99f)
                        {
                            toHeal = prevHealedAlly;
                        }
                        else
                        {
                            prevHealedAlly = null;
                        }
                    }
                    else
                    {
                        prevHealedAlly = null;
                    }
                }
            
                if (toHeal == this)
                {
                    toHeal = null;
                }

                if (toHeal == null)
                {
                    // Nearest-ally search among active, in-range units other than this one below
                    // 99% health. Later ties at equal distance do not replace the first found.
                    float minDist = float.MaxValue;
                    foreach (UnitController unitController in ally)
                    {
                        if (!unitController.IsActive())
                            continue;
                
                        Vector2 dif = unitController.transform.position - transform.position;
                        if (IsInRange(dif))
                        {
                            float dist = dif.magnitude;
                            if (dist < minDist && unitController != this && unitController.GetActHealthPercent() < .99f)
                            {
                                minDist = dist;
                                toHeal = unitController;
                            }
                        }
                    }
                }

            
            
            
            
            
            
            
            

                if (toHeal != null)
                {
                    // Remember the chosen ally so the next update prefers it over the nearest
                    // wounded unit.
                    prevHealedAlly = toHeal;

                    IDamagable unit = toHeal.GetComponent<IDamagable>();
                    if (unit != null)
                    {

                    
                    
                        MakeHeal(toHeal.transform, unit, Random.Range(actHealDamageMin, actHealDamageMax));

                        return;
                    }
                }
            
            }
        
            // Reached only when no close target and no heal target was handled this update, which
            // is what lets a finished reload be confirmed.
            atackedEnemy = null;

            // Ending the reload here rather than in AtackReloaded keeps the unit halted until it
            // actually has nothing to do, and tells remote copies through event 21.
            if (reloadedFixer)
            {
                reloadedFixer = false;
                if(netObj != null)
                    ReloadedEvtSend();
                
                reloading = false;
                OrientTo(enemy.GetTarget().position);
            }
        }
    }

    /// <summary>
    /// Only marks the reload as done. UpdateBehaviour does the rest on its next idle pass.
    /// </summary>
    protected override void AtackReloaded()
    {
        reloadedFixer = true;
        
        base.AtackReloaded();
    }

    /// <summary>
    /// True when the target lies below the parabola `0.5 * a * dx² + b`. For example, with
    /// rangeParabola (-0.2, 3) and an offset of (4, 1), the limit is 0.5 * 16 * -0.2 + 3 = 1.4, and
    /// 1 &lt; 1.4, so the target is in range.
    /// </summary>
    private bool IsInRange(Vector2 deltaPos)
    {
        float limitHeight = .5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
        return deltaPos.y < limitHeight;
    }

    /// <summary>
    /// Plays one heal. Local calls (`net` false) are dropped when behaviour is disabled or when
    /// this unit belongs to another player's team in a networked game. They also start the cooldown
    /// and send event 20. Replayed calls (`net` true) skip all three and only play the animation.
    /// </summary>
    protected void MakeHeal(Transform target, IDamagable unit, float damage, bool net = false)
    {
        if (!net && (!behaviourEnabled || team != BaseGameController.inst.myTeam && SparksNet.rt != null)) 
            return;
        
        
        // Both flags are set for local and replayed heals. `reloading` halts movement and
        // `attacks` stays true until the animation callback clears it.
        reloading = true;
        attacks = true;
            
            
        Vector2 trgPos = target.position;

        OrientTo(trgPos);

        
        
        if (!net)
        {
            canAttack = false;

            
            if (netObj != null)
                RangeAtackEvtSend(unit, damage);
            
            StartCoroutine(AtackRateUpdate(actHealAtackRate));
        }
            
            
            
        
            
            
            
        (unitAnim as UnitAnimation.DruidUnitAnim).HealAtack(target, callback: () =>
        {
            attacks = false;

            if (magic != null)
            {
                magic.Launch();
                magic = null;
            }
            if(!lockUnit)
                OrientTo(enemy.GetTarget().position);
        }, _magicCallback: () =>
        {
            // Mid-animation: take a DruidMagic from the pool and bind it to the target and heal
            // amount. Launch happens in the end callback above, and LateUpdate keeps it at the
            // magic position meanwhile.
            magic = projectilePool.inst.GetObject("DruidMagic").GetComp<DruidMagicCtrl>();
            magic.Init((unitAnim as UnitAnimation.DruidUnitAnim).GetMagicPosition(), unit, damage);
        });
    }


    /// <summary>
    /// Runs after the animation has posed the unit, so the held projectile follows the current
    /// magic position each frame.
    /// </summary>
    private void LateUpdate()
    {
        if (magic != null)
            magic.transform.position = (unitAnim as UnitAnimation.DruidUnitAnim).GetMagicPosition();
    }

    /// <summary>
    /// Cancel, DeInit and Die each destroy a projectile that was spawned but not yet launched, so
    /// it is not left behind in the scene.
    /// </summary>
    public override void Cancel()
    {
        base.Cancel();
        
        if (magic != null)
        {
            magic.Destroy();
            magic = null;
        }
    }


    

    
    
    /// <summary>
    /// Sends event 20 only when the target has a NetObject. Otherwise it logs an error and remote
    /// copies never see this heal.
    /// </summary>
    private void RangeAtackEvtSend(IDamagable unit, float damage)
    {
        GameObject targ = unit.GetGameObject();
        NetObject netObject = targ.GetComponent<NetObject>();
        if (netObject != null)
        {
            DruidHealEvtClass atackPack = new DruidHealEvtClass();
            
            atackPack.dmg = damage;
            atackPack.spawnerId = netObject.spawnerKey;
            atackPack.netId = netObject.id;
        
            netObj.SendEvent(20, MessagePackSerializer.Serialize(atackPack));
        }
        else
        {
            Debug.LogError("Object " + targ.name + " not contain netObject");
        }
    }
    
    /// <summary>
    /// Receiver side of event 20: finds the target by spawner key and id and replays the heal with
    /// `net` true. A target that no longer exists is only logged.
    /// </summary>
    private void HealAtackEvt(DruidHealEvtClass atackData)
    {
        if (atackData == null)
        {
            Debug.LogError("Invalid heal event data");
            return;
        }
        
        NetObject targ = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);

        if (targ != null)
        {
            IDamagable unit = targ.GetComponent<IDamagable>();
            MakeHeal(targ.transform, unit, atackData.dmg, true);
        }
        else
        {
            Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId + " probably its already death");
        }
        
    }
    
    private void ReloadedEvtSend()
    {
        // The receiver ignores the payload, so a single byte is enough.
        byte[] empty = new byte[1];
        netObj.SendEvent(21, empty);
    }
    
    /// <summary>
    /// Remote counterpart of the reload branch in UpdateBehaviour. It clears `reloading`
    /// immediately and also sets `reloadedFixer`.
    /// </summary>
    private void ReloadedEvt()
    {
        reloadedFixer = true;
        
        reloading = false;
        OrientTo(enemy.GetTarget().position);
    }

    public override void DeInit()
    {
        base.DeInit();
        
        if (magic != null)
        {
            magic.Destroy();
            magic = null;
        }
    }

    public override void Die()
    {
        if (magic != null)
        {
            magic.Destroy();
            magic = null;
        }
        
        base.Die();
    }






    /// <summary>
    /// Only waits until the end of the current frame before finishing.
    /// </summary>
    IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();
    }


    protected override void SettingsChanged()
    {
        base.SettingsChanged();

        actHealDamageMin = (settings as DruidUnitSettings).healDamageMin;
        actHealDamageMax = (settings as DruidUnitSettings).healDamageMax;
        actHealAtackRate = (settings as DruidUnitSettings).healAtackRate;
    }

    public override void PostInit()
    {
        // Fresh state for a reused unit: not reloading, no sticky ally, and a pending reload
        // confirmation for the first idle update.
        reloadedFixer = true;
        reloading = false;
        prevHealedAlly = null;

        gameObject.SetActive(true);
        
        StartCoroutine(IgnoreCollisionFix());

        hitFilter.useLayerMask = true;
        // The enemy's settings must be available here, because this filter decides what the close
        // collider can hit.
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower") | enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;
        
        base.PostInit();

        // Heal values are read after base.PostInit, as SettingsChanged does.
        actHealDamageMin = (settings as DruidUnitSettings).healDamageMin;
        actHealDamageMax = (settings as DruidUnitSettings).healDamageMax;
        actHealAtackRate = (settings as DruidUnitSettings).healAtackRate;
    }

    /// <summary>
    /// Event 20 carries a serialized DruidHealEvtClass and event 21 marks the end of a reload.
    /// Every other index goes to the base controller.
    /// </summary>
    protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            case 20: {
                DruidHealEvtClass hAtck = MessagePackSerializer.Deserialize<DruidHealEvtClass>(evtData);
                HealAtackEvt(hAtck);
                break;
            }
            case 21: {
                ReloadedEvt();
                break;
            }
            default:
                base.SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }
    }
}
