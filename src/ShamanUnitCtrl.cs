/*
 * Runs a shaman unit that fights at close range and otherwise heals damaged allies from a
 * distance. UpdateBehaviour first tries the melee capture/heal/attack step on closeAttackCollider
 * hits, then searches team units inside a parabolic area for a damaged ally, preferring the one
 * healed last. A heal plays ShamanUnitAnim.HealAtack: one callback spawns a pooled ShamanMagic
 * held on the magic bone, and the other launches it. Casts and reload completion are mirrored to
 * peers through RangeAtack and Reloaded events handled in SpecEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MessagePack;
using UnitAnimation;

public class ShamanUnitCtrl : UnitController
{
    [Space(5)]
    [Header("Shaman Values")]
    public float actHealDamageMin;
    public float actHealDamageMax;
    public float actHealAtackRate;

    public PoolSet projectilePool;

    public Collider2D closeAttackCollider;
    public Vector2 rangeParabola;

    private ContactFilter2D hitFilter = new ContactFilter2D();
    private Collider2D[] hitsBuf = new Collider2D[1];

    /// <summary>
    /// Ally healed last. It stays the preferred target while it is on this team, active, inside the
    /// heal parabola and below 99% health; otherwise it is reset to null and the nearest ally is
    /// searched for.
    /// </summary>
    private UnitController prevHealedAlly;

    /// <summary>
    /// True from the start of a heal cast until the reload is acknowledged in UpdateBehaviour or by
    /// a Reloaded event; while true the shaman does not walk.
    /// </summary>
    private bool reloading;
    private bool reloadedFixer;

    private ShamanMagicCtrl magic;

    protected override void FastUpdateBehaviour()
    {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled)
            return;
        if (forwardObstacle || (!isLanded && grounded) || reloading)
        {
            Move(0);
            return;
        }
        else
            Move(targetDirection);
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        if (canAttack && isLanded && !jumpPreparation)
        {
            //make heal or atack
            if (closeAttackCollider.OverlapCollider(hitFilter, hitsBuf) > 0)
            {

                // The melee step runs first and matches the ork soldiers: capture, else heal a
                // repairable non-enemy, else attack another team. Any of these ends the update
                // before the heal search.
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
            var team_units = team.units;
            //search for target
            if (team_units.Count > 0)
            {
                UnitController targHeal = null;
                if (prevHealedAlly != null)
                {
                    if (prevHealedAlly.team == team && prevHealedAlly.IsActive())
                    {
                        Vector2 deltaPos = prevHealedAlly.transform.position - transform.position;
                        var potRange = 0.5f * deltaPos.x * deltaPos.x * rangeParabola.x + rangeParabola.y;
                        if (deltaPos.y < potRange && prevHealedAlly.GetActHealthPercent() < 0.99f)
                            targHeal = prevHealedAlly;
                        else
                            prevHealedAlly = null;
                    }
                    else
                        prevHealedAlly = null;
                }
                if (targHeal == this)
                    targHeal = null;
                if (targHeal == null)
                {
                    float minDist = float.MaxValue;
                    foreach (var unit in team_units)
                    {
                        if (!unit.IsActive())
                            continue;
                        Vector2 dir = unit.transform.position - transform.position;

                        // The allowed height above the shaman grows with horizontal distance. With
                        // rangeParabola (0.2, 1), an ally at dx = 3, dy = 1.5 gets range 1.9 and
                        // qualifies, while one straight above at dy = 1.5 gets range 1 and does
                        // not. Only dy is bounded, so with non-negative rangeParabola components,
                        // allies level with or below the shaman always pass.
                        var range = 0.5f * dir.x * dir.x * rangeParabola.x + rangeParabola.y;
                        if (dir.y < range)
                        {
                            float d = dir.magnitude;
                            // The nearest qualifying ally wins; units at 99% health or more are
                            // skipped, and so is the shaman itself.
                            if (d < minDist && unit != this && unit.GetActHealthPercent() < 0.99f)
                            {
                                minDist = d;
                                targHeal = unit;
                            }
                        }
                    }
                }
                // A found target is remembered and healed by a random amount between
                // actHealDamageMin and actHealDamageMax. Returning here skips the reload
                // acknowledgment below, so reloading stays true and the shaman keeps standing
                // while it has allies to heal.
                if (targHeal != null)
                {
                    prevHealedAlly = targHeal;
                    var damagable = targHeal.GetComponent<IDamagable>();
                    if (damagable != null)
                    {
                        var targTransform = targHeal.transform;
                        MakeHeal(targTransform, damagable, Random.Range(actHealDamageMin, actHealDamageMax));
                        return;
                    }
                }
            }
            // Reached only when nothing was attacked or healed this tick: the pending reload is
            // acknowledged, remote copies get a Reloaded event, walking resumes and the unit faces
            // the enemy's target.
            if (reloadedFixer)
            {
                reloadedFixer = false;
                if (netObj != null)
                    ReloadedEvtSend();
                reloading = false;
                OrientTo(enemy.GetTarget().position);
            }
        }
    }

    protected override void AtackReloaded()
    {
        reloadedFixer = true;
        OrientTo(enemy.GetTarget().position);
        base.AtackReloaded();
    }

    public override void Cancel()
    {
        base.Cancel();
        if (magic != null)
        {
            magic.Destroy();
            magic = null;
        }
    }

    protected void MakeHeal(Transform target, IDamagable unit, float damage, bool net = false)
    {
        if (!net)
        {
            // Blocks a locally started heal when behaviour is disabled, or in a networked session
            // (SparksNet.rt set) when the unit is not on the local team; remote copies get the
            // cast through HealAtackEvt with net true.
            if (!behaviourEnabled || team != BaseGameController.inst.myTeam && SparksNet.rt != null)
                return;
        }
        reloading = true;
        attacks = true;
        OrientTo(target.position);
        // Only the originating side locks out attacks, broadcasts the cast and starts the heal
        // reload timer; a replayed cast only plays the animation.
        if (!net)
        {
            canAttack = false;
            if (netObj != null)
                RangeAtackEvtSend(unit, damage);
            StartCoroutine(AtackRateUpdate(actHealAtackRate));
        }
        ((ShamanUnitAnim)unitAnim).HealAtack(
            target,
            () =>
            {
                // Launch callback: launches and releases the held magic, then faces the enemy's
                // target unless the unit is locked.
                attacks = false;
                if (magic != null)
                {
                    magic.Launch();
                    magic = null;
                }
                if (!lockUnit)
                    OrientTo(enemy.GetTarget().position);
            },
            () =>
            {
                // Spawn callback: takes a ShamanMagic from the projectile pool at the magic bone,
                // aimed at unit with the rolled amount.
                magic = projectilePool.inst.GetObject("ShamanMagic").GetComp<ShamanMagicCtrl>();
                magic.Init(((ShamanUnitAnim)unitAnim).GetMagicPosition(), unit, damage);
            });
    }

    void LateUpdate()
    {
        // Keeps unlaunched magic on the bone every frame; once launched, the reference is cleared
        // and the projectile moves on its own.
        if (magic != null)
        {
            magic.transform.position = ((ShamanUnitAnim)unitAnim).GetMagicPosition();
        }
    }

    /// <summary>
    /// String keys 0, 1 and 2 form the payload shared by RangeAtackEvtSend and SpecEvent, so both
    /// sides must use the same keys.
    /// </summary>
    [MessagePackObject(false)]
    public class ShamanHealEvtClass
    {
        [Key("0")]
        public float dmg;
        [Key("1")]
        public string spawnerId;
        [Key("2")]
        public string netId;
    }

    #region Net Send

    private void RangeAtackEvtSend(IDamagable unit, float damage)
    {
        var obj = unit.GetGameObject();
        var nob = obj.GetComponent<NetObject>();
        // The target is sent as its spawner key and net id so peers can find it with GetRtObject;
        // a target without a NetObject is only logged, and no event goes out.
        if (nob != null)
        {
            ShamanHealEvtClass dat = new ShamanHealEvtClass
            {
                dmg = damage,
                spawnerId = nob.spawnerKey,
                netId = nob.id
            };
            netObj.SendEvent((int)NetObject.Event.RangeAtack, MessagePackSerializer.Serialize(dat));
        }
        else
        {
            Debug.LogError("Object " + obj.name + " not contain netObject");
        }
    }

    private void HealAtackEvt(ShamanHealEvtClass atackData)
    {
        var obj = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
        if (obj != null)
        {
            var unit = obj.GetComponent<IDamagable>();
            MakeHeal(obj.transform, unit, atackData.dmg, true);
        }
        else
        {
            Debug.Log("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId + " probably its already death");
        }
    }

    #endregion

    #region Reloaded Fixer

    private void ReloadedEvtSend()
    {
        //empty event for fixing unit rotation
        byte[] data = new byte[1];
        netObj.SendEvent((int)NetObject.Event.Reloaded, data);
    }

    private void ReloadedEvt()
    {
        reloadedFixer = true;
        reloading = false;
        OrientTo(enemy.GetTarget().position);
    }

    #endregion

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

    private IEnumerator IgnoreCollisionFix()
    {
        yield return new WaitForEndOfFrame();

    }

    protected override void SettingsChanged()
    {
        base.SettingsChanged();
        var unitSettings = (ShamanUnitSettings)settings;
        actHealDamageMin = unitSettings.healDamageMin;
        actHealDamageMax = unitSettings.healDamageMax;
        actHealAtackRate = unitSettings.healAtackRate;
    }

    public override void PostInit()
    {
        reloadedFixer = true;
        reloading = false;
        prevHealedAlly = null;
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());

        hitFilter.useLayerMask = true;
        hitFilter.layerMask = LayerMask.GetMask("NeutralWatchTower");
        hitFilter.layerMask |= enemy.settings.units |
            enemy.settings.tower |
            enemy.settings.other |
            enemy.settings.watchTower;

        base.PostInit();

        // Heal values are copied after base.PostInit and again in SettingsChanged; settings must
        // be a ShamanUnitSettings, or the cast throws InvalidCastException.
        var unitSettings = (ShamanUnitSettings)settings;
        actHealDamageMin = unitSettings.healDamageMin;
        actHealDamageMax = unitSettings.healDamageMax;
        actHealAtackRate = unitSettings.healAtackRate;
    }

    protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            // Remote replays: RangeAtack deserializes the heal data and reruns the cast with net
            // true, Reloaded clears reloading, and all other events go to the base class.
            case (int)NetObject.Event.RangeAtack:
                var atackData = MessagePackSerializer.Deserialize<ShamanHealEvtClass>(evtData);
                HealAtackEvt(atackData);
                break;
            case (int)NetObject.Event.Reloaded:
                ReloadedEvt();
                break;
            default:
                base.SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }
    }
}
