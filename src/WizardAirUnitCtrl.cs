/*
 * A unit that melees whatever overlaps its close-attack collider, and otherwise casts chain
 * lightning at enemies inside a parabolic range. Each update tries capture, heal and melee first.
 * If none applies, it keeps its last attacked enemy while that one stays active and in range, else
 * picks the nearest, with flyers favoured. It then hops from target to unhit enemies within the
 * per-hop ranges. MagicAtack plays the cast animation, spawns a WizardAirMagicCtrl when the
 * animation's spawn callback fires, and launches it when the cast ends. Online, casts and reloads
 * are sent as events and replayed on peers through SpecEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitAnimation;
using MessagePack;

public class WizardAirUnitCtrl : UnitController
{
    [Space(5), Header("WizardAir Values")]
    public float actMagicDamageMin;
    public float actMagicDamageMax;
    public float actMagicAtackRate;
    public PoolSet projectilePool;
    public Collider2D closeAttackCollider;
    public Vector2 rangeParabola;

    /// <summary>
    /// Read in SettingsChanged and PostInit. atackRanges[i] is the hop distance to the i-th target;
    /// index 0 only counts, since the first target comes from IsInRange. Its length caps the
    /// targets per cast, and dmgPercents needs at least as many entries.
    /// </summary>
    private float[] atackRanges;
    private float[] dmgPercents;

    /// <summary>
    /// Spawned during the cast animation and held until the end callback launches it; LateUpdate
    /// keeps it at the magic position meanwhile.
    /// </summary>
    private WizardAirMagicCtrl magic;
    /// <summary>
    /// Set by a cast; cleared by a jump, a replayed reload, or an idle update after the reload
    /// finishes. The unit stands still while it is set.
    /// </summary>
    private bool reloading;
    /// <summary>
    /// Set by AtackReloaded, ReloadedEvt and PostInit; consumed by an update that finds nothing to
    /// cast at.
    /// </summary>
    private bool reloadedFixer;

    ContactFilter2D hitFilter = new ContactFilter2D();
    Collider2D[] hitsBuf = new Collider2D[1];

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled)
            return;

        if (forwardObstacle || (!isLanded && grounded) || reloading)
            Move(0);
        else
            Move(targetDirection);
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        // behaviourEnabled isn't tested here; MagicAtack tests it for local casts.
        if (!canAttack || !isLanded || jumpPreparation)
            return;

        // Close range comes first: capture, then heal a repairable non-enemy, then attack another
        // team; each success ends the update.
        if(closeAttackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
        {
            var capturable = hitsBuf[0].GetComponent<ICapturable>();
            if (capturable != null && TryCapture(capturable, false))
                return;

            var damagable = hitsBuf[0].GetComponent<IDamagable>();
            if (damagable != null)
            {
                var team = damagable.GetTeam();
                if (team != enemy && damagable.IsRepairable() && !lockUnit)
                {
                    Heal(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
                    return;
                }
                if (team != this.team)
                {
                    atackedEnemy = damagable;
                    Atack(damagable, Random.Range(actAtackDamageMin, actAtackDamageMax));
                    return;
                }
            }
         }

        List<UnitController> enemyUnits = enemy.units;
        if (enemyUnits.Count > 0)
        {
            UnitController targUnit = null;
            UnitController chasedEnemy = null;
            // Sticks with the last target while it is still an active enemy in range; otherwise
            // forgets it and searches for the nearest.
            if (atackedEnemy != null)
            {
                chasedEnemy = atackedEnemy.GetGameObject().GetComponent<UnitController>();
            }
            if(chasedEnemy != null)
            {
                if (chasedEnemy.team == enemy && chasedEnemy.IsActive())
                {
                    Vector2 dist = chasedEnemy.transform.position - transform.position;
                    bool inRange = IsInRange(dist);
                    if (inRange)
                        targUnit = chasedEnemy;
                    else
                        chasedEnemy = null;
                }
                else
                {
                    atackedEnemy = null;
                    chasedEnemy = null;
                }


            }

            if (targUnit == null)
            {
                float minDist = float.MaxValue;
                foreach (var item in enemyUnits)
                {
                    if (!item.IsActive())
                        continue;

                    Vector2 dist = item.transform.position - transform.position;
                    bool inRange = IsInRange(dist);
                    if (inRange)
                    {
                        float mag = dist.magnitude;
                        // A flyer's distance is divided by 10 after the comparison, so later
                        // candidates must beat the reduced value. For example, a flyer at 5 stores
                        // 0.5, and a ground unit at 3 no longer replaces it.
                        if (mag < minDist)
                        {
                            if (item.settings.flying)
                                mag /= 10f;
                            minDist = mag;
                            targUnit = item;
                        }
                    }
                }
            }


            // Builds the chain. The first target takes dmgPercents[0]. Each hop then searches
            // around the last chosen unit within atackRanges[i], skipping units already chosen,
            // and stops at the first hop that finds nobody. With three ranges: A, then B nearest A
            // within atackRanges[1], then C nearest B within atackRanges[2].
            if (targUnit != null)
            {
                atackedEnemy = targUnit;

                //Add units of atack
                List<UnitController> targUnits = new List<UnitController>(atackRanges.Length);
                // targUnits serves the exclusion check; magicUnits and damages are the parallel
                // lists handed to the effect.
                List<IDamagable> magicUnits = new List<IDamagable>(atackRanges.Length);
                List<float> damages = new List<float>(atackRanges.Length);

                targUnits.Add(targUnit);
                magicUnits.Add(targUnit);
                damages.Add(Random.Range(actMagicDamageMin, actMagicDamageMax) * dmgPercents[0]);
                UnitController lastUnit = targUnit;
                for (int i = 1; i < atackRanges.Length; i++)
                {
                    targUnit = GetNearstUnit(lastUnit.transform.position, atackRanges[i], enemyUnits, targUnits);
                    if(targUnit != null)
                    {
                        targUnits.Add(targUnit);
                        magicUnits.Add(targUnit);
                        damages.Add(Random.Range(actMagicDamageMin, actMagicDamageMax) * dmgPercents[i]);
                        lastUnit = targUnit;
                    }
                    else
                    {
                        break;
                    }
                }

                //Magic
                MagicAtack(magicUnits, damages);

                return;
            }
        }

        // Nothing to cast at: the target is forgotten, and a finished reload is applied here once,
        // informing peers when networked.
        atackedEnemy = null;

        if (reloadedFixer)
        {
            reloadedFixer = false;

            if (netObj != null)
            {
                ReloadedEvtSend();
            }

            reloading = false;
            OrientTo(enemy.GetTarget().position);
        }
    }

    public override void Jump(float jumpForce01)
    {
        // A jump ends reloading so the unit can move again.
        reloading = false;
        base.Jump(jumpForce01);
    }

    /// <summary>
    /// Returns the active unit nearest to position, strictly within range and not in exludedUnits
    /// (which may be null), or null. Flyers store a tenth of their distance, as in the first-target
    /// search.
    /// </summary>
    private UnitController GetNearstUnit(Vector2 position, float range, List<UnitController> units, List<UnitController> exludedUnits)
    {
        float minDist = float.MaxValue;
        UnitController target = null;
        foreach (var item in units)
        {
            if (!item.IsActive() || (exludedUnits != null && exludedUnits.Contains(item)))
                continue;

            Vector2 dist = item.transform.position - (Vector3)position;
            float mag = dist.magnitude;
            if (mag < range && mag < minDist)
            {
                if (item.settings.flying)
                    mag /= 10f;
                minDist = mag;
                target = item;
            }
        }
        return target;
    }

    private bool IsInRange(Vector2 deltaPos)
    {
        // In range means below the parabola y = 0.5·x²·rangeParabola.x + rangeParabola.y around
        // the unit. For example, with rangeParabola (2, 1), a target 3 across and 5 up gives a
        // limit of 0.5·9·2 + 1 = 10, and 5 < 10 puts it in range.
        float curveRange = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
        return deltaPos.y < curveRange;
    }

    protected override void AtackReloaded()
    {
        // Only flags the reload; UpdateBehaviour acts on it when it finds no target.
        reloadedFixer = true;
        OrientTo(enemy.GetTarget().position);

        base.AtackReloaded();

    }

    protected void MagicAtack(List<IDamagable> units, List<float> damages, bool net = false)
    {
        // A local cast runs only with behaviour enabled and, while a SparksNet session exists,
        // only for this peer's team; replays (net true) skip this gate.
        if (!net)
        {
            if (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)) // for multiplayer
                return;
        }
        

        reloading = true;
        attacks = true;
        // units[0] is the primary target the animation aims at, so units must not be empty.
        var targTransform = units[0].GetComp<Transform>();

        OrientTo(targTransform.position);

        // Only the local caster blocks further attacks, sends the event and starts the rate
        // coroutine.
        if (!net)
        {
            canAttack = false;
            if (netObj != null)
            {
                RangeAtackEvtSend(units, damages);
            }
            StartCoroutine(AtackRateUpdate(actMagicAtackRate));
        }

        ((WizardAirUnitAnim)unitAnim).MagicAtack(targTransform, () =>
        {
            // End callback: launches the effect, which applies the damage, and clears magic so
            // LateUpdate stops moving it; if no effect was spawned yet, nothing is launched.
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
        }
        , () =>
        {
            // Spawn callback: the effect gets the same lists and trims them itself if targets die
            // before launch.
            magic = projectilePool.inst.GetObject("WizardLightning").GetComp<WizardAirMagicCtrl>();
            magic.Init(((WizardAirUnitAnim)unitAnim).GetMagicPosition(), units, damages);
        });
    }

    private void LateUpdate()
    {
        if(magic != null)
        {
            // Keeps the unlaunched effect attached to the magic position as the animation moves.
            magic.transform.position = ((WizardAirUnitAnim)unitAnim).GetMagicPosition();
        }
    }

    private void RangeAtackEvtSend(List<IDamagable> units, List<float> damage)
    {
        // Builds parallel id and damage arrays; if any target lacks a NetObject, it logs and sends
        // nothing.
        string[] spawnerId = new string[units.Count];
        string[] netId = new string[units.Count];
        float[] dmg = new float[units.Count];
        for (int i = 0; i < units.Count; i++)
        {
            var netItem = units[i].GetComp<NetObject>();
            if (netItem != null)
            {
                spawnerId[i] = netItem.spawnerKey;
                netId[i] = netItem.id;
                dmg[i] = damage[i];
            }
            else
            {
                Debug.LogError("Object " + units[i].GetGameObject().name + " not contain netObject");
                return;
            }
        }
        var healEvt = new WizardAirHealEvtClass()
        {
            dmg = dmg,
            spawnerId = spawnerId,
            netId = netId
        };
        netObj.SendEvent((int)EvtType.RangeAtack, MessagePackSerializer.Serialize(healEvt), false);
    }

    private void RangeAtackEvt(WizardAirHealEvtClass atackData)
    {
        // Mismatched or missing arrays, NaN, infinite or negative damage, or an unknown object
        // aborts the whole replay, so no partial chain is cast.
        if (atackData == null || atackData.netId == null || atackData.spawnerId == null || atackData.dmg == null
            || atackData.netId.Length == 0
            || atackData.spawnerId.Length != atackData.netId.Length
            || atackData.dmg.Length != atackData.netId.Length)
        {
            Debug.LogError("Invalid range atack event data");
            return;
        }
        List<IDamagable> units = new List<IDamagable>(atackData.netId.Length);
        List<float> damage = new List<float>(atackData.netId.Length);
        for (int i = 0; i < atackData.netId.Length; i++)
        {
            float dmgValue = atackData.dmg[i];
            if (float.IsNaN(dmgValue) || float.IsInfinity(dmgValue) || dmgValue < 0)
            {
                Debug.LogError("Invalid range atack damage value");
                return;
            }
            var obj = SparksNet.rt.GetRtObject(atackData.spawnerId[i], atackData.netId[i]);
            var damagable = obj != null ? obj.GetComponent<IDamagable>() : null;
            if (damagable != null)
            {
                units.Add(damagable);
                damage.Add(dmgValue);
            }
            else
            {
                Debug.LogError("NetObj not exist spawner: " + atackData.spawnerId[i] + " obj: " + atackData.netId[i]);
                return;
            }
        }
        // net true skips the enable/team gate, the network send and the attack-rate coroutine.
        MagicAtack(units, damage, true);
    }

    private void ReloadedEvtSend()
    {
        // One-byte placeholder; the event type alone carries the meaning.
        byte[] noData = new byte[1];
        netObj.SendEvent((int)EvtType.Reloaded, noData, false);
    }

    private void ReloadedEvt()
    {
        // Replays another peer's reload: clears reloading at once and faces the enemy's target.
        reloadedFixer = true;
        reloading = false;
        OrientTo(enemy.GetTarget().position);
    }

    public override void DeInit()
    {
        // Tears down an unlaunched effect so it doesn't outlive its caster.
        if (magic != null)
        {
            magic.Destroy();
            magic = null;
        }
        base.DeInit();
    }

    public override void Die()
    {
        // Same teardown as DeInit, before dying.
        if (magic != null)
        {
            magic.Destroy();
            magic = null;
        }
        base.Die();
    }

    IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();
    }

    protected override void SettingsChanged()
    {
        base.SettingsChanged();

        // Throws InvalidCastException if settings isn't WizardAirUnitSettings.
        var wizardSettings = (WizardAirUnitSettings)settings;

        actMagicDamageMin = wizardSettings.magicDamageMin;
        actMagicDamageMax = wizardSettings.magicDamageMax;
        actMagicAtackRate = wizardSettings.magicAtackRate;

        atackRanges = wizardSettings.atackRanges;
        dmgPercents = wizardSettings.dmgPercent;
    }

    public override void PostInit()
    {
        // Starts as reloaded, so the first idle update clears reload state and faces the enemy's
        // target.
        reloadedFixer = true;
        reloading = false;

        atackedEnemy = null;

        // Same values as SettingsChanged, read again here so they are set at init.
        var wizardSettings = (WizardAirUnitSettings)settings;
        actMagicDamageMin = wizardSettings.magicDamageMin;
        actMagicDamageMax = wizardSettings.magicDamageMax;
        actMagicAtackRate = wizardSettings.magicAtackRate;
        atackRanges = wizardSettings.atackRanges;
        dmgPercents = wizardSettings.dmgPercent;

        gameObject.SetActive(true);

        StartCoroutine(IgnoreCollisionFix());

        // Same mask as the close-attack filter needs: neutral watch towers plus the enemy's four
        // masks.
        hitFilter.useLayerMask = true;
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
        hitFilter.layerMask |= enemy.settings.units | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower;

        base.PostInit();
    }

    protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        // Handles this unit's two event types and passes the rest to the base.
        switch ((EvtType)evtIndex)
        {
            case EvtType.RangeAtack:
                WizardAirHealEvtClass atackData = MessagePackSerializer.Deserialize<WizardAirHealEvtClass>(evtData);
                RangeAtackEvt(atackData);
                break;
            case EvtType.Reloaded:
                ReloadedEvt();
                break;
            default:
                base.SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }
    }

    /// <summary>
    /// Payload of the RangeAtack event: three parallel arrays of equal length, one entry per
    /// target, in chain order.
    /// </summary>
    [MessagePackObject]
    public class WizardAirHealEvtClass
    {
        [Key("0")]
        public float[] dmg;
        [Key("1")]
        public string[] spawnerId;
        [Key("2")]
        public string[] netId;
    }
}
