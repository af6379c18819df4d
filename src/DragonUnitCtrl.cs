/*
 * Drives a flying ranged unit that hovers toward a set height, picks the nearest enemies under a
 * parabolic reach curve and fires pooled projectiles at them. UpdateBehaviour gathers candidates
 * (the enemy tower and active enemy units), sorts them by distance and passes up to actTargetsNum
 * of them, with random damages, to RangeAtack. On the local side, RangeAtack starts the cooldown
 * coroutine and, when a network object exists, sends target ids and damages so that peers replay
 * the same shot through SpecEvent and RangeAtackEvt. The reloading flag keeps the unit still from
 * a shot until a scan after the reload finds no targets. Settings values are copied into the act*
 * fields on PostInit and SettingsChanged.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GameSparks.RT;
using NetPackClasses;
using MessagePack;

public class DragonUnitCtrl : UnitController {
    [Space(5f)]
    [Header("Dragon Values")]
    public float flyHeight;
    public float actRangeDamageMin;
    public float actRangeDamageMax;
    public float actRangeAtackRate;
    public int actTargetsNum;
    public PoolSet projectilePool;
    /// <summary>
    /// A target is in reach only when its vertical offset is below 0.5*x*dx²+y. For example, with
    /// (0.2, 1) and a target 4 units to the side, the height limit is 0.5*16*0.2+1 = 2.6.
    /// </summary>
    public Vector2 rangeParabola;

    /// <summary>
    /// Set by every shot. While it is true, FastUpdateBehaviour holds the unit in place.
    /// </summary>
    private bool reloading;
    /// <summary>
    /// Marks a finished reload, and PostInit sets it too. The next scan that finds no targets uses
    /// it once to release reloading and notify peers.
    /// </summary>
    private bool reloadedFixer;

    protected override void FastUpdateBehaviour() {
        base.FastUpdateBehaviour();
        if (!behaviourEnabled) return;
        // Stops when something blocks the way ahead or a shot is pending, and otherwise walks
        // along targetDirection.
        if (forwardObstacle || reloading)
            Move(0);
        else
            Move(targetDirection);
    }

    protected override void UpdateBehaviour() {
        base.UpdateBehaviour();
        if (canAttack) {
            List<UnitController> nearUnits = enemy.units;
            // Sized for every enemy unit plus the tower.
            List<NearDmgbl> targets = new List<NearDmgbl>(nearUnits.Count + 1);
            {//Watchtower check
                // The tower uses the same reach test as units. It is added first, but the later
                // sort orders it by distance along with the units.
                if (enemy.tower.IsActive()) {
                    Vector2 delta = enemy.tower.transform.position - transform.position;
                    float maxHeight = 0.5f * delta.x * delta.x * rangeParabola.x + rangeParabola.y;
                    if (delta.y < maxHeight) {
                        float dist = delta.magnitude;
                        targets.Add(new NearDmgbl { damagable = enemy.tower, dist = dist });
                    }
                }
            }
            if (nearUnits.Count > 0) {
                foreach (UnitController u in nearUnits) {
                    if (!u.IsActive())
                        continue;
                    Vector2 delta = u.transform.position - transform.position;
                    float maxHeight = 0.5f * delta.x * delta.x * rangeParabola.x + rangeParabola.y;
                    if (delta.y < maxHeight) {
                        float dist = delta.magnitude;
                        targets.Add(new NearDmgbl { damagable = u, dist = dist });
                    }
                }
            } else {
                // Cleared whenever there are no enemy units, even if the tower is still a target.
                atackedEnemy = null;
            }
            if (targets.Count > 0) {
                // Ascending distance, so the nearest targets come first.
                targets.Sort((NearDmgbl x, NearDmgbl y) => x.dist.CompareTo(y.dist));
                // Example: with 5 candidates and actTargetsNum 3, only the 3 nearest are attacked,
                // and each gets its own random damage in the min..max range.
                int atcSize = targets.Count;
                if (atcSize > actTargetsNum)
                    atcSize = actTargetsNum;
                float[] dmg = new float[atcSize];
                IDamagable[] ds = new IDamagable[atcSize];
                for (int i = 0; i < atcSize; i++) {
                    ds[i] = targets[i].damagable;
                    dmg[i] = UnityEngine.Random.Range(actRangeDamageMin, actRangeDamageMax);
                }
                RangeAtack(ds, dmg);
            } else {
                atackedEnemy = null;
                // Runs once per reload. The unit resumes walking, peers are told to do the same
                // and it faces the enemy target.
                if (reloadedFixer) {
                    reloadedFixer = false;
                    if (netObj != null) {
                        ReloadedEvtSend();
                    }
                    reloading = false;
                    OrientTo(enemy.GetTarget().position);
                }
            }
        }
    }

    protected override void Update() {
        // Replaces the base Update without calling it.
        if (moveDirection != 0 && !lockUnit) {
            SetDirection(moveDirection > 0);
            unitAnim.Walk(1f);

            velocity.x = actMoveSpeed * moveDirection;
            // Vertical speed grows with the gap to flyHeight. With speed 2, flyHeight 5 and y 3 it
            // gives 2*2*2/5 = 1.6 upward, and it turns negative above flyHeight.
            velocity.y = actMoveSpeed * 2f * (this.flyHeight - this.transform.position.y) / this.flyHeight;
            SetUnitPos((Vector2)transform.position + velocity * Time.deltaTime);
        } else {
            velocity.x = 0;
            velocity.y = 0;
            // The walk animation keeps playing at full rate while the unit stands still too.
            unitAnim.Walk(1f);
        }
    }

    private struct NearDmgbl {
        public IDamagable damagable;
        public float dist;
    }

    /// <summary>
    /// Moves the unit to the watchtower layer and makes its rigidbody static. UnlockUnit only
    /// restores the layer.
    /// </summary>
    public override void LockUnit() {
        lockUnit = true;
        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.watchTower);
        rb.bodyType = RigidbodyType2D.Static;
    }

    public override void UnlockUnit() {
        lockUnit = false;
        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.units);
    }

    /// <summary>
    /// A local call (net false) returns when behaviour is disabled or, in a networked session, when
    /// the unit is not on the local team. Replays from peers skip this gate, the cooldown and the
    /// resend. units must hold at least one entry, because it orients to units[0].
    /// </summary>
    protected void RangeAtack(IDamagable[] units, float[] damages, bool net = false) {
        if (!net) {
            if (!behaviourEnabled || (team != BaseGameController.inst.myTeam && SparksNet.rt != null)) return;
        }
        reloading = true;
        attacks = true;

        OrientTo(units[0].GetComp<Transform>().position);

        if (!net) {
            canAttack = false;
            if (netObj != null) {
                RangeAtackEvtSend(units, damages);
            }

            StartCoroutine(AtackRateUpdate(actRangeAtackRate));
        }
        (unitAnim as UnitAnimation.DragonUnitAnim).Atack(() => {
            attacks = false;
            List<IPoolable> shoots = projectilePool.inst.GetObjects("DragonBall", units.Length);
            Vector2 spawnPos = (unitAnim as UnitAnimation.DragonUnitAnim).GetAtackPosition();
            for (int i = 0; i < shoots.Count; i++) {
                shoots[i].GetComp<DragonBallCtrl>().Launch(spawnPos, units[i], damages[i]);
            }
        }
        );
    }

    /// <summary>
    /// Builds parallel arrays by index. If any target has no NetObject, it logs and sends nothing,
    /// but the local attack still goes ahead.
    /// </summary>
    private void RangeAtackEvtSend(IDamagable[] units, float[] damages) {
        string[] spawnerIds = new string[units.Length];
        string[] netIds = new string[units.Length];
        float[] dmgs = new float[units.Length];
        for (int i = 0; i < units.Length; i++) {
            NetObject no = units[i].GetComp<NetObject>();
            if (no != null) {
                spawnerIds[i] = no.spawnerKey;
                netIds[i] = no.id;
                dmgs[i] = damages[i];
            } else {
                UnityEngine.Debug.LogError("Object " + units[i].GetGameObject().name + " not contain netObject");
                return;
            }
        }
        RangeAtackEvtClass evt = new RangeAtackEvtClass() {
            dmg = dmgs,
            spawnerId = spawnerIds,
            netId = netIds
        };
        // MessagePack encodes the event using the integer keys declared on RangeAtackEvtClass.
        netObj.SendEvent((int)CodeNames.RangeAtack, MessagePackSerializer.Serialize(evt));
    }

    private void RangeAtackEvt(RangeAtackEvtClass atackData) {
        // Rejects null, empty or length-mismatched arrays, since the loop below indexes all three
        // arrays by netId's length.
        if (atackData == null || atackData.netId == null || atackData.spawnerId == null || atackData.dmg == null
            || atackData.netId.Length == 0
            || atackData.spawnerId.Length != atackData.netId.Length
            || atackData.dmg.Length != atackData.netId.Length) {
            UnityEngine.Debug.LogError("RangeAtack event data is inconsistent");
            return;
        }
        IDamagable[] units = new IDamagable[atackData.netId.Length];
        float[] damages = new float[atackData.netId.Length];
        for (int i = 0; i < atackData.netId.Length; i++) {
            // Every target must resolve. One missing object aborts the whole replay.
            NetObject obj = SparksNet.rt.GetRtObject(atackData.spawnerId[i], atackData.netId[i]);
            if (obj != null) {
                units[i] = obj.GetComponent<IDamagable>();
                damages[i] = atackData.dmg[i];
            } else {
                UnityEngine.Debug.LogError("NetObj not exist spawner: " + atackData.spawnerId[i] + " obj: " + atackData.netId[i]);
                return;
            }
        }
        RangeAtack(units, damages, true);
    }

    [MessagePackObject]
    public class RangeAtackEvtClass {
        /// <summary>
        /// These keys form the wire format between peers, so both sides must agree on them.
        /// </summary>
        [Key("0")]
        public float[] dmg;
        [Key("1")]
        public string[] spawnerId;
        [Key("2")]
        public string[] netId;
    }

    /// <summary>
    /// Empty, so jump requests have no effect on this unit.
    /// </summary>
    public override void Jump(float jumpForce01) {
    }

    /// <summary>
    /// Sets the flag that UpdateBehaviour checks, and faces the target before the base handling
    /// runs.
    /// </summary>
    protected override void AtackReloaded() {
        reloadedFixer = true;
        OrientTo(enemy.GetTarget().position);
        base.AtackReloaded();
    }

    private void ReloadedEvtSend() {
        // The payload is one byte that ReloadedEvt never reads.
        byte[] data = new byte[1];
        netObj.SendEvent((int)CodeNames.DragonReloaded, data);
    }

    /// <summary>
    /// On a peer, movement resumes at once rather than waiting for an empty target scan.
    /// </summary>
    private void ReloadedEvt() {
        reloadedFixer = true;
        reloading = false;
        OrientTo(enemy.GetTarget().position);
    }

    protected override void SettingsChanged() {
        base.SettingsChanged();
        // Assumes settings is a DragonUnitSettings; any other type makes these casts null.
        actRangeDamageMin = (settings as DragonUnitSettings).rangeDamageMin;
        actRangeDamageMax = (settings as DragonUnitSettings).rangeDamageMax;
        actRangeAtackRate = (settings as DragonUnitSettings).rangeAtackRate;
        actTargetsNum = (settings as DragonUnitSettings).targetsNum;
    }

    private IEnumerator IgnoreCollisionFix() {
        yield return new WaitForEndOfFrame();
    }

    public override void PostInit() {
        // Starts with the flag set, so the first empty scan releases the unit and sends the reload
        // event.
        reloadedFixer = true;
        reloading = false;
        atackedEnemy = null;
        gameObject.SetActive(true);
        StartCoroutine(IgnoreCollisionFix());
        base.PostInit();
        // Copied after base.PostInit has run.
        actRangeDamageMin = (settings as DragonUnitSettings).rangeDamageMin;
        actRangeDamageMax = (settings as DragonUnitSettings).rangeDamageMax;
        actRangeAtackRate = (settings as DragonUnitSettings).rangeAtackRate;
        actTargetsNum = (settings as DragonUnitSettings).targetsNum;
    }

    protected override void SpecEvent(int evtIndex, byte[] evtData, int senderPeer) {
        switch (evtIndex) {
            case ((int)CodeNames.RangeAtack):
                // Payload from RangeAtackEvtSend, replayed through RangeAtackEvt. Unknown codes
                // fall through to the base handler.
                RangeAtackEvtClass evt = MessagePackSerializer.Deserialize<RangeAtackEvtClass>(evtData);
                RangeAtackEvt(evt);
                break;
            case ((int)CodeNames.DragonReloaded):
                ReloadedEvt();
            break;
            default:
                base.SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }
    }
}
