/*
 * Drives a melee unit that hits every damageable object in its attack collider at once. The first
 * collider found takes full damage and the rest take a share set by `actSplashDamagePercent`.
 * SplashAtack stores the targets and registers for their death so that dying units are dropped
 * before the animation callback deals the damage. Cancel removes those registrations. In a
 * networked game only the local team's unit starts the attack. It sends event 20 with parallel
 * arrays of network ids, and SpecEvent on remote copies replays it through SplashAtackEvt.
 * Settings supply the splash size, which fixes the hit buffer length, and jumps are capped and
 * weakened.
 */
using System.Collections;
using MessagePack;
using UnityEngine;

public class GiantUnitCtrl : UnitController
{
    /// <summary>
    /// Payload for event 20. `spawnerId` and `netId` are parallel arrays whose slots match the
    /// attacked units, and null entries mark empty slots.
    /// </summary>
    [MessagePackObject()]
    public class GiantAtackEvtClass
    {
        [Key("0")] public float dmg;
        [Key("1")] public string[] spawnerId;
        [Key("2")] public string[] netId;
    }
    
    [Space(5)] [Header("Giant Values")] 
    public int actMaxSplashedUnits;
    public float actSplashDamagePercent;

    public Collider2D attackCollider;





    private ContactFilter2D attackFilter = new ContactFilter2D();

    /// <summary>
    /// Created in PostInit and SettingsChanged with `maxSplashedUnits + 1` slots, one main target
    /// plus the splash targets. For example, 3 gives 4 slots. It is null until one of them runs.
    /// </summary>
    private Collider2D[] hitsBuf;
    
    /// <summary>
    /// Targets of the attack in progress, shared between SplashAtack, TargetLost, the animation
    /// callback and Cancel.
    /// </summary>
    private IDamagable[] targetUnits;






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
            var count = attackCollider.OverlapCollider(attackFilter, hitsBuf);
            if (count > 0)
            {
                // Collected in overlap order. Slot 0 becomes the main target and may be null if
                // that collider has no IDamagable.
                IDamagable[] targets = new IDamagable[count];
                bool found = false;
                for (int i = 0; i < count; i++)
                {
                    targets[i] = hitsBuf[i].GetComponent<IDamagable>();
                    if (targets[i] != null)
                        found = true;
                }
                atackedEnemy = targets[0];

                if (found)
                {
                    SplashAtack(targets, Random.Range(actAtackDamageMin, actAtackDamageMax), actAtackRate);

                    return;
                }
            }

            // Nothing to hit: clear the current enemy and face the enemy target.
            atackedEnemy = null;
            
            OrientTo(enemy.GetTarget().position);
        }
    }


    /// <summary>
    /// Called by a target's death event. Nulling its slot stops the animation callback from
    /// damaging or unregistering a dead unit.
    /// </summary>
    void TargetLost(IDamagable targ)
    {
        for (int i = 0; i < targetUnits.Length; i++)
        {
            if (targ == targetUnits[i])
            {
                targetUnits[i] = null;
                break;
            }
        }
    }

    /// <summary>
    /// Local calls (`net` false) are dropped when behaviour is disabled or when this unit belongs
    /// to another player's team in a networked game. Accepted local calls start the cooldown and
    /// send event 20. Both local and replayed calls then store the targets and play the animation.
    /// </summary>
    void SplashAtack(IDamagable[] units, float damage, float rate, bool net = false)
    {
        if(!net)
        {
            if (!behaviourEnabled || team != BaseGameController.inst.myTeam && SparksNet.rt != null ) 
                return;
            
            canAttack = false;
            StartCoroutine(AtackRateUpdate(rate));

            if (netObj != null)
            {
                SplashAtackEvtSend(units, damage);
            }
        }
        
        
        targetUnits = units;
        for (int i = 0; i < targetUnits.Length; i++)
        {
            if (targetUnits[i] != null)
            {
                targetUnits[i].OnDeadEvtReg(TargetLost);
            }
        }

        attacks = true;
        // Damage is applied when the animation reports its hit, not when the attack starts. For
        // example, damage 40 with `actSplashDamagePercent` 0.25 gives slot 0 a hit of 40 and each
        // other live slot a hit of 10.
        unitAnim.Atack(() =>
        {
            attacks = false;

            if (targetUnits[0] != null)
            {
                targetUnits[0].OnDeadEvtUnReg(TargetLost);
                targetUnits[0].Damage(damage);
                targetUnits[0] = null;
            }

            for (int i = 1; i < targetUnits.Length; i++)
            {
                if (targetUnits[i] != null)
                {
                    targetUnits[i].OnDeadEvtUnReg(TargetLost);
                    targetUnits[i].Damage(damage * actSplashDamagePercent);
                    targetUnits[i] = null;
                }
            }
        });
    }
    
    /// <summary>
    /// Builds arrays parallel to `units`. Null units leave null ids, and one target without a
    /// NetObject cancels the whole send after logging.
    /// </summary>
    private void SplashAtackEvtSend(IDamagable[] units, float damage)
    {
        string[] spawnerId = new string[units.Length];
        string[] netId = new string[units.Length];
        
        for (int i = 0; i < units.Length; i++)
        {
            if (units[i] == null)
                continue;
            GameObject targ = units[i].GetGameObject();
            NetObject netObject = targ.GetComponent<NetObject>();
            if (netObject != null)
            {
                spawnerId[i] = netObject.spawnerKey;
                netId[i] = netObject.id;
            }
            else
            {
                Debug.LogError("Object " + targ.name + " not contain netObject");
                return;
            }
        }
        
        
        GiantAtackEvtClass atackPack = new GiantAtackEvtClass();
            
        atackPack.dmg = damage;
        atackPack.spawnerId = spawnerId;
        atackPack.netId = netId;
        
        netObj.SendEvent(20, MessagePackSerializer.Serialize(atackPack));
    }
    
    /// <summary>
    /// Rejects missing or mismatched arrays. Any id that no longer resolves aborts the replay
    /// entirely, so remote copies either play the full splash or nothing.
    /// </summary>
    private void SplashAtackEvt(GiantAtackEvtClass atackData)
    {
        if (atackData == null || atackData.spawnerId == null || atackData.netId == null ||
            atackData.netId.Length == 0 || atackData.spawnerId.Length != atackData.netId.Length)
        {
            Debug.LogError("Invalid splash attack event data");
            return;
        }
        
        IDamagable[] units = new IDamagable[atackData.netId.Length];
        
        
        for (int i = 0; i < atackData.netId.Length; i++)
        {
            if (atackData.netId[i] == null)
                continue;
            NetObject targ = SparksNet.rt.GetRtObject(atackData.spawnerId[i], atackData.netId[i]);

            if (targ != null)
            {
                units[i] = targ.GetComponent<IDamagable>();
            }
            else
            {
                Debug.LogError("NetObj not exist spawner: " + atackData.spawnerId[i] + " obj: " + atackData.netId[i]);
                return;
            }
        }
            
        SplashAtack(units, atackData.dmg, actSplashDamagePercent, true);
    }




    protected override void SettingsChanged()
    {
        base.SettingsChanged();

        actMaxSplashedUnits = (settings as GiantUnitSettings).maxSplashedUnits;
        actSplashDamagePercent = (settings as GiantUnitSettings).splashDamagePercent;
        // Buffer is resized whenever settings change, so its length keeps matching
        // `maxSplashedUnits`.
        hitsBuf = new Collider2D[actMaxSplashedUnits + 1];
    }


    /// <summary>
    /// Any positive jump counter is cut to 1, and jump force is limited to half of the normalised
    /// range, e.g. 0.8 becomes 0.5.
    /// </summary>
    public override void Jump(float jumpForce01)
    {
        if (jumpCnt > 0) jumpCnt = 1;
        
        jumpForce01 = Mathf.Clamp(jumpForce01, 0, .5f);
        
        base.Jump(jumpForce01);
    }

    /// <summary>
    /// Unregisters the death callbacks of pending targets, so a later death does not reach this
    /// unit's TargetLost.
    /// </summary>
    public override void Cancel()
    {
        base.Cancel();

        if (targetUnits != null)
        {
            for (int i = 0; i < targetUnits.Length; i++)
            {
                if (targetUnits[i] != null)
                {
                    targetUnits[i].OnDeadEvtUnReg(TargetLost);
                    targetUnits[i] = null;
                }
            }
        }
    }


    IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Settings must be read before base.PostInit and before the first UpdateBehaviour, because
    /// `hitsBuf` is used by the overlap query.
    /// </summary>
    public override void PostInit()
    {
        actMaxSplashedUnits = (settings as GiantUnitSettings).maxSplashedUnits;
        actSplashDamagePercent = (settings as GiantUnitSettings).splashDamagePercent;
        hitsBuf = new Collider2D[actMaxSplashedUnits + 1];
        
        gameObject.SetActive(true);
        
        StartCoroutine(IgnoreCollisionFix());
        
        attackFilter.useLayerMask = true;
        attackFilter.layerMask = enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;

        base.PostInit();
    }

    /// <summary>
    /// Enemy units and the team's own obstacles always block forward movement. Once landed, ground
    /// and enemy towers, watch towers and other structures also count.
    /// </summary>
    protected override void UpdateObstacleLayers()
    {
        LayerMask myObstacles = enemy.settings.units | team.settings.obstacles;

        if (isLanded)
        {
            myObstacles |= LayerMask.GetMask("Ground") | enemy.settings.tower | enemy.settings.other |
                           enemy.settings.watchTower;
        }

        forwardSensor.SetMask(myObstacles);
    }

    /// <summary>
    /// Event 20 carries a serialized GiantAtackEvtClass. Other indexes go to the base controller.
    /// </summary>
    protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            case 20: {
                GiantAtackEvtClass atck = MessagePackSerializer.Deserialize<GiantAtackEvtClass>(evtData);
                SplashAtackEvt(atck);
                break;
            }
            default:
                base.SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }
    }
}
