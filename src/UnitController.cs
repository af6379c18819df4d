/*
 * Drives one 2D unit: walking, jumping, attacking, healing, taking damage, capturing watch towers
 * and dying, and mirrors these between network peers. Init wires the NetObject and health bar,
 * then PostInit places the unit at its tower, copies stats from settings and starts AIUpdate,
 * which runs UpdateBehaviour every 0.1 s, while FixedUpdate reads the forward sensor and sets
 * gravity and Update moves the body sideways by moveDirection. Actions on units of the local team
 * run locally and go out as numbered MessagePack events, and ReceiveEvent on other peers routes
 * each index to a matching *Evt method that replays the state and animation. A lethal hit leads
 * from Damage to Die, and the death animation's callback calls DeInit, which releases the health
 * bar, tower, team entry and network hooks before pooling or destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MessagePack;

[Serializable]
public class UnitController : MonoBehaviour, IDamagable
{
    #region Netwok Data Classes
    /// <summary>
    /// Snapshot for the automatic sync; the Key values fix the MessagePack field order, so sender
    /// and receiver must use the same keys.
    /// </summary>
    [MessagePackObject]
    public class AutoUpadateClass
    {
        [Key("0")] public Vector2 pos;
        [Key("1")] public Vector2 vel;
    }
    /// <summary>
    /// Payload for attack event 1 and heal event 5; the receiver finds the target with
    /// SparksNet.rt.GetRtObject(spawnerId, netId).
    /// </summary>
    [MessagePackObject]
    public class AtackEvtClass
    {
        [Key("0")] public float dmg;
        [Key("1")] public string spawnerId;
        [Key("2")] public string netId;
    }

    /// <summary>
    /// Payload for events 2 and 6; Damage sends result 0 for a hit and 1 for a miss, TrueDamage
    /// sends 2, and DamageEvt treats every value other than 1 as a hit.
    /// </summary>
    [MessagePackObject]
    public class DamageEvtClass
    {
        [Key("0")] public float actHealth;
        [Key("1")] public int result;
    }

    /// <summary>
    /// Payload for jump event 3, built by JumpEvtSend.
    /// </summary>
    [MessagePackObject]
    public class JumpEvtClass
    {
        [Key("0")] public Vector2 pos;
        [Key("1")] public float force;
    }

    /// <summary>
    /// Payload for capture event 4; pos lets the receiver snap the unit to where the sender stood
    /// when it captured.
    /// </summary>
    [MessagePackObject]
    public class CaptureEvtClass
    {
        [Key("0")] public Vector2 pos;
        [Key("1")] public string spawnerId;
        [Key("2")] public string netId;
    }
    #endregion

    #region Public Fields
    /// <summary>
    /// Base stats; PostInit and SettingsChanged copy them into the act* fields, and Start
    /// subscribes to their changes.
    /// </summary>
    [Header("UnitController")]
    [HideInInspector] public UnitSettings settings;
    public Vector2 spawnOffset;
    /// <summary>
    /// enemy is looked up from team in Init; DeInit clears both.
    /// </summary>
    public Team team;
    public Team enemy;
    /// <summary>
    /// Offset handed to healthBar.Init together with unitAnim.transform.
    /// </summary>
    public Vector2 healthPos;

    //components
    public Rigidbody2D rb;
    public Collider2D bodyColl;
    public UnitAnimation.UnitAnim unitAnim;

    [Space(5), Header("Sensors")]
    public Sensor groundSensor;
    public Sensor forwardSensor;

    // Action Settings
    [Space(5), Header("Actual Values")]
    public float actHealth;
    /// <summary>
    /// Current combat values, reset from settings in PostInit. actArmor is subtracted as a flat
    /// amount from each hit. actAvoidence is compared with a random roll in 0..1, so 0.25 makes
    /// roughly a quarter of Damage calls miss.
    /// </summary>
    public float actAtackDamageMin;
    public float actAtackDamageMax;
    public float actAtackRate;
    public float actMoveSpeed;
    public float actArmor;
    public float actAvoidence;

    //actionSettings
    public bool direction = true;
    [HideInInspector] public WatchTowerCtrl capturedTower;
    #endregion

    #region Private Fields
    protected NetObject netObj;
    protected HealthBar healthBar;
    /// <summary>
    /// +1 or -1, set by OrientTo; Jump and JumpEvt start walking in this direction.
    /// </summary>
    protected int targetDirection;
    /// <summary>
    /// -1, 0 or +1, read by Update every frame; Move forces it to 0 while a jump is being prepared
    /// or an attack is running.
    /// </summary>
    protected int moveDirection;
    /// <summary>
    /// Jumps left before landing; UpdateBehaviour resets it to 2 on touchdown, which allows a
    /// second jump in the air.
    /// </summary>
    protected int jumpCnt = 2;
    [HideInInspector] public IDamagable atackedEnemy;
    /// <summary>
    /// Switch for the unit's behaviour. The action methods return early while it is false, and
    /// AIUpdate's loop ends when it turns false.
    /// </summary>
    protected bool behaviourEnabled;
    protected bool canAttack;
    public bool canJump;
    [NonSerialized] public bool death;
    public bool lockUnit;
    /// <summary>
    /// Becomes true through the landing animation callback, or in PostInit when the unit starts on
    /// the ground; UpdateBehaviour reacts to each change by rebuilding the forward sensor mask.
    /// </summary>
    protected bool isLanded;
    public bool grounded;
    protected bool prevGrounded;
    protected bool jumpPreparation;
    protected bool attacks;
    [HideInInspector] public bool forwardObstacle;
    protected ICapturable capturedObject;
    /// <summary>
    /// Depth applied by SetUnitPos to every position it writes.
    /// </summary>
    float Zpos;
    [NonSerialized] public bool jumpingToPoint;
    protected IDamagable targetDamagable;
    private bool prevLanded;
    #endregion

    #region Events 
    /// <summary>
    /// Death listeners; CallDeathEvt invokes them once and then drops them all.
    /// </summary>
    private Action<IDamagable> deathEvt;
    #endregion Events

    #region Public Changed Section
    /// <summary>
    /// Horizontal walk speed plus the rigidbody's velocity, rebuilt in every Update.
    /// </summary>
    public Vector2 velocity;
    #endregion Public Changed Section


    #region Auto Update Fields
    /// <summary>
    /// Reused for outgoing snapshots and replaced by each incoming one.
    /// </summary>
    AutoUpadateClass autoUpdateData = new AutoUpadateClass();
    #endregion Auto Update Fields


    #region Utilities
    /// <summary>
    /// The depth is the collider height with a sign chosen by the camera side; a collider 1.2 high
    /// gives z = 1.2 or z = -1.2.
    /// </summary>
    protected void UpdateZPos()
    {
        if (InGameUI.inst.camCtrl.GetCamSide())
        {
            Zpos = bodyColl.bounds.size.y;
        }
        else
        {
            Zpos = -bodyColl.bounds.size.y;
        }
    }

    /// <summary>
    /// Every teleport passes through here so that z always equals Zpos; Vector2 arguments arrive
    /// with z 0, which is overwritten.
    /// </summary>
    protected void SetUnitPos(Vector3 pos)
    {
        pos.z = Zpos;
        transform.position = pos;
    }

    /// <summary>
    /// A target at exactly the same x counts as to the right.
    /// </summary>
    protected void OrientTo(Vector2 target)
    {
        bool dir = target.x >= transform.position.x;
        SetDirection(dir);
        targetDirection = dir? 1 : -1;
    }

    protected void OrientTo(bool tempDirection)
    {
        SetDirection(tempDirection);
        targetDirection = tempDirection ? 1 : -1;
    }

    /// <summary>
    /// Mirrors the sprite by assigning Const.V3_ONE with x set to +1 or -1 as the local scale; it
    /// writes the scale only when the facing actually changes.
    /// </summary>
    protected void SetDirection(bool dir)
    {
        if (dir != direction)
        {
            direction = dir;
            Vector3 scale = Const.V3_ONE;
            scale.x = direction ? 1 : -1;
            transform.localScale = scale;
        }
    }

    [NonSerialized] public bool lockMovements;

    /// <summary>
    /// Walking is refused during jump preparation or an attack, so the unit stays in place until
    /// Cancel, Jump or the attack callback clears those flags.
    /// </summary>
    protected virtual void Move(int dir)
    {
        if (!jumpPreparation && !attacks)
        {
            moveDirection = dir;
        }
        else
        {
            moveDirection = 0;
        }
    }

    /// <summary>
    /// Starts only the wind-up animation and flag; the impulse comes later from Jump. It does
    /// nothing in the air or when settings forbid jumping.
    /// </summary>
    public virtual void PrepareJump(float jumpForce01)
    {
        if (!behaviourEnabled)
            return;
        if (!settings.canJump) return;
        if (grounded)
        {
            jumpPreparation = true;
            attacks = false;
            unitAnim.PrepareJump();
        }
    }

    /// <summary>
    /// Skips the grounded and jump-count checks and moves along a curve instead of using physics;
    /// TryCapture uses it to hop onto a tower.
    /// </summary>
    public virtual void JumpToPoint(Vector2 point)
    {
        jumpPreparation = false;
        attacks = false;
        unitAnim.PrepareJump();
        unitAnim.Jump();
        StartCoroutine(JumpToPointUpdate(point));
    }

    public T GetComp<T>()
    {
        return GetComponent<T>();
    }

    /// <summary>
    /// Builds a four-point spline whose middle points lift the arc. Going from (0,0) up to (4,2),
    /// height 2 and width 4 give p1 = (0,2.5) and p2 = (4,6.5). Going from (0,0) down to (4,-2)
    /// gives p1 = (0,4.5) and p2 = (4,0.5).
    /// </summary>
    IEnumerator JumpToPointUpdate(Vector2 targetPos)
    {
        float heignt = targetPos.y - transform.position.y;
        float width = Mathf.Abs(targetPos.x - transform.position.x);
        SplineCurve curve = new SplineCurve();

        Vector2[] curvePoints = new Vector2[4];
        curvePoints[0] = transform.position;

        curvePoints[1] = transform.position;
        curvePoints[1].y += heignt > 0 ? heignt + 0.5f : width + 0.5f;

        curvePoints[2] = targetPos;
        curvePoints[2].y += heignt > 0 ? width + 0.5f : -heignt + 0.5f;

        curvePoints[3] = targetPos;
        curve.SetControlPoints(curvePoints);

        float actDist = 0;
        jumpingToPoint = true;
        // Moves 3 units of curve length per second by setting the position directly, so the
        // rigidbody does not take part; jumpingToPoint stays true for the whole hop.
        while (actDist < curve.GetLength())
        {
            actDist += 3f * Time.deltaTime;
            SetUnitPos(curve.CalculatePointByPos(actDist));
            yield return null;
        }
        jumpingToPoint = false;
    }

    /// <summary>
    /// Guard: because &amp;&amp; binds tighter than ||, the method returns if the unit is disabled,
    /// or if it belongs to another team while a network session exists. A unit locked on a tower
    /// first leaves it and turns back toward the enemy.
    /// </summary>
    public virtual void Jump(float jumpForce01)
    {
        if (!behaviourEnabled || (team != BaseGameController.inst.myTeam)&&(SparksNet.rt != null))
        {
            return;
        }

        if (lockUnit && capturedObject != null)
        {
            capturedObject.Leave();
            capturedObject = null;
            OrientTo(enemy.GetTarget().position);
            UnlockUnit();
        }
        if (!settings.canJump) return;

        // Allowed when grounded, or in the air with jumps left and not yet falling fast: a second
        // jump while falling at -2 works, but one while falling at -5 does not.
        if ((rb.velocity.y > -3f && jumpCnt>0) || grounded)
        {
            jumpCnt--;
            canJump = false;
            jumpPreparation = false;
            attacks = false;
            unitAnim.Jump();

            // jumpForce01 scales a fixed impulse of 12, so 0.5 gives an impulse of 6.
            float force = jumpForce01 * 12f;
            if (netObj != null)
            {
                JumpEvtSend(force);
            }

            // Starts walking in the facing direction so the jump carries forward; Update uses 75%
            // of the speed while airborne.
            Move(targetDirection);
            rb.AddForce(Const.V2_UP * force, ForceMode2D.Impulse);
            // Clearing the ground flags makes the next landing register as a new grounded
            // transition in UpdateBehaviour.
            prevGrounded = false;
            grounded = false;
            isLanded = false;
        }

    }

    protected void JumpEvtSend(float  force)
    {
        JumpEvtClass data = new JumpEvtClass() { pos = transform.position, force = force };
        netObj.SendEvent(3, MessagePackSerializer.Serialize(data), false);
    }

    /// <summary>
    /// Replays the jump on a remote peer without adding force; the vertical motion arrives through
    /// DataUpdated, which copies the sender's velocity.
    /// </summary>
    void JumpEvt(JumpEvtClass jumpData)
    {
        if (lockUnit && capturedObject != null)
        {
            capturedObject.Leave();
            capturedObject = null;
            OrientTo(enemy.GetTarget().position);
            UnlockUnit();
        }
        unitAnim.Jump();
        Move(targetDirection);
        prevGrounded = false;
        grounded = false;
        isLanded = false;
    }

    /// <summary>
    /// Adds the watch-tower layers to the ground sensor so the tower counts as ground, moves the
    /// unit to the tower layer, and makes the body kinematic so gravity no longer acts on it.
    /// </summary>
    public virtual void LockUnit()
    {
        lockUnit = true;
        if (groundSensor != null)
        {
            LayerMask mask = groundSensor.contFilter.layerMask;
            groundSensor.SetMask(mask | team.settings.watchTower);
        }

        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.watchTower);
        rb.bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>
    /// Reverses LockUnit; PostInit also calls it so that a pooled unit starts dynamic and on the
    /// units layer.
    /// </summary>
    public virtual void UnlockUnit()
    {
        lockUnit = false;
        if (groundSensor != null)
        {
            LayerMask mask = groundSensor.contFilter.layerMask;
            groundSensor.SetMask(mask & ~team.settings.watchTower);
        }
        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.units);
        rb.bodyType = RigidbodyType2D.Dynamic;
    }

    /// <summary>
    /// Drops a pending attack target, so the attack callback that follows finds targetDamagable
    /// null and deals no damage.
    /// </summary>
    public virtual void Cancel()
    {
        jumpPreparation = false;
        attacks = false;
        unitAnim.Cancel();

        if (targetDamagable != null)
        {
            targetDamagable.OnDeadEvtUnReg(TargetDeath);
            targetDamagable = null;
        }
    }

    /// <summary>
    /// net = true marks a replay from another peer: it skips the team check and the CanBeCaptured
    /// test and sends no event back.
    /// </summary>
    public virtual bool TryCapture(ICapturable capturable, bool net = false)
    {
        if (!net && (team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
        {
            return false;
        }
        if (!behaviourEnabled) return false;
        if (capturable.CanBeCaptured() || net)
        {
            capturable.Capture(team);
            if (!net && (netObj != null))
            {
                CaptureEvtSend(capturable);
            }

            CapturableType capture = capturable.GetCapturableType();
            switch (capture)
            {
                case CapturableType.WATCH_TOWER:
                    WatchTowerCtrl capturedWatTower = (WatchTowerCtrl)capturable;
                    capturedObject = capturable;
                    // PlaceUnit supplies the landing point; LockUnit runs in the same frame, so
                    // the hop moves a kinematic body.
                    JumpToPoint(capturedWatTower.PlaceUnit(this));
                    LockUnit();
                    break;
                default:
                    Debug.LogError("CapturableType udefined");
                    return false;
            }
            return true;
        }
        else
        {
            
            return false;
        }
    }

    /// <summary>
    /// The target is identified by its own NetObject keys; a capturable without a NetObject is
    /// logged and not sent.
    /// </summary>
    private void CaptureEvtSend(ICapturable capturable)
    {
        GameObject _go = capturable.GetGameObject();
        NetObject _net = _go.GetComponent<NetObject>();
        if (_net != null)
        {
            CaptureEvtClass data = new CaptureEvtClass()
            {
                pos = transform.position,
                spawnerId = _net.spawnerKey,
                netId = _net.id
            };
            netObj.SendEvent(4, MessagePackSerializer.Serialize(data), false);
        }
        else
        {
            Debug.LogError("Object " + _go.name + " not contain netObject");
            return;
        }
    }
    /// <summary>
    /// Snaps the unit to the sender's position between the two lag-interpolation calls on unitAnim,
    /// then captures with net = true.
    /// </summary>
    void CaptureEvt(CaptureEvtClass captureData)
    {
        NetObject _net = SparksNet.rt.GetRtObject(captureData.spawnerId, captureData.netId);
        if (_net != null)
        {
            ICapturable _capt = _net.GetComponent<ICapturable>();

            unitAnim.PrepareLagInterpolation();
            SetUnitPos(captureData.pos);
            unitAnim.LagIntepolation();

            TryCapture(_capt, true);
        }
        else
        {
            Debug.LogError("NetObj not exist spawner: "+captureData.spawnerId+" obj: "+ captureData.netId);
        }
    }

    /// <summary>
    /// Uses the unit's current attack rate as the cooldown.
    /// </summary>
    protected virtual void Atack(IDamagable unit, float damage)
    {
        Atack(unit, damage, actAtackRate);
    }

    /// <summary>
    /// Runs when the current target dies before the attack animation ends; clearing targetDamagable
    /// keeps the callback from damaging a dead unit.
    /// </summary>
    protected void TargetDeath(IDamagable target)
    {
        if (target == targetDamagable)
        {
            targetDamagable.OnDeadEvtUnReg(TargetDeath);
            targetDamagable = null;
            atackedEnemy = null;
        }
    }

    /// <summary>
    /// Sets canAttack to false until AtackRateUpdate has waited for rate seconds. Damage is dealt
    /// in the animation callback, not immediately, and only if the target is still set at that
    /// moment.
    /// </summary>
    protected virtual void Atack(IDamagable unit, float damage , float rate)
    {
        if (!behaviourEnabled || (team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
        {
            return;
        }
        canAttack = false;
        attacks = true;
        StartCoroutine(AtackRateUpdate(rate));
        if (netObj != null)
        {
            AtackEvtSend(unit, damage);
        }

        targetDamagable = unit;
        targetDamagable.OnDeadEvtReg(TargetDeath);

        unitAnim.Atack(() => {
            attacks = false;
            if (targetDamagable != null)
            {
                targetDamagable.OnDeadEvtUnReg(TargetDeath);
                targetDamagable.Damage(damage);
                targetDamagable = null;
            }
        });
    }

    private void AtackEvtSend(IDamagable unit, float damage)
    {
        GameObject _go = unit.GetGameObject();
        NetObject _net = _go.GetComponent<NetObject>();
        if (_net != null)
        {
            AtackEvtClass atackData = new AtackEvtClass() {
                dmg = damage,
                spawnerId = _net.spawnerKey,
                netId = _net.id
            };
            netObj.SendEvent(1, MessagePackSerializer.Serialize(atackData), false);
        }
        else
        {
            Debug.LogError("Object " + _go.name + " not contain netObject");
            return;
        }
    }
    /// <summary>
    /// Remote replay of an attack. The hit goes through the target's Damage, whose own guard
    /// returns unless the target belongs to this peer's team, so only the target's owner applies
    /// the damage and broadcasts the result as event 2.
    /// </summary>
    private void AtackEvt(AtackEvtClass atackData)
    {
        NetObject _net = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
        if (_net != null)
        {
            IDamagable _unit = _net.GetComponent<IDamagable>();
            attacks = true;

            targetDamagable = _unit;
            targetDamagable.OnDeadEvtReg(TargetDeath);

            unitAnim.Atack(() => {
                attacks = false;
                if (targetDamagable != null)
                {
                    targetDamagable.OnDeadEvtUnReg(TargetDeath);
                    targetDamagable.Damage(atackData.dmg);
                    targetDamagable = null;
                }
            });
        }
        else
        {
            Debug.LogError("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId);
        }
    }

    /// <summary>
    /// Heals in the animation callback; unlike Atack, it registers no death listener on the target.
    /// </summary>
    protected virtual void Heal(IDamagable unit, float value)
    {
        if (!behaviourEnabled || (team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
        {
            return;
        }
        canAttack = false;
        attacks = true;
        StartCoroutine(AtackRateUpdate(actAtackRate));
        if (netObj != null)
        {
            HealEvtSend(unit, value);
        }
        unitAnim.Atack(()=> {
            attacks = false;
            unit.TakeHeal(value);
        });
    }

    private void HealEvtSend(IDamagable unit, float healDmg)
    {
        GameObject _go = unit.GetGameObject();
        NetObject _net = _go.GetComponent<NetObject>();
        if (_net != null)
        {
            AtackEvtClass atackData = new AtackEvtClass()
            {
                dmg = healDmg,
                spawnerId = _net.spawnerKey,
                netId = _net.id
            };
            netObj.SendEvent(5, MessagePackSerializer.Serialize(atackData), false);
        }
        else
        {
            Debug.LogError("Object " + _go.name + " not contain netObject");
            return;
        }
    }
    /// <summary>
    /// Remote replay of a heal, sharing its payload class with attacks.
    /// </summary>
    private void HealEvt(AtackEvtClass atackData)
    {
        NetObject _net = SparksNet.rt.GetRtObject(atackData.spawnerId, atackData.netId);
        if (_net != null)
        {
            IDamagable _unit = _net.GetComponent<IDamagable>();
            attacks = true;
            unitAnim.Atack(() => {
                attacks = false ;                
                _unit.TakeHeal(atackData.dmg);
            });
        }
        else
        {
            Debug.LogError("NetObj not exist spawner: " + atackData.spawnerId + " obj: " + atackData.netId);
        }
    }

    protected virtual void AtackReloaded()
    { }

    /// <summary>
    /// Re-enables attacking after the delay and then calls the AtackReloaded hook, which subclasses
    /// can override to react.
    /// </summary>
    protected virtual IEnumerator AtackRateUpdate(float time)
    {
        yield return new WaitForSeconds(time);
        canAttack = true;
        AtackReloaded();
    }

    public bool IsRepairable()
    {
        return false;
    }

    /// <summary>
    /// A fraction in 0..1 of the base health; 50 out of 200 gives 0.25.
    /// </summary>
    public virtual float GetActHealthPercent()
    {
        return (actHealth / settings.health);
    }

    public bool IsActive()
    {
        return behaviourEnabled;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Team GetTeam()
    {
        return team;
    }

    /// <summary>
    /// A miss sends the unchanged health with result 1. Armor applies next: 10 damage against armor
    /// 3 removes 7 health, while 2 damage does nothing and sends no event.
    /// </summary>
    public virtual void Damage( float damage)
    {
        if (!behaviourEnabled || (team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
        {
            return;
        }
        bool miss = actAvoidence > UnityEngine.Random.Range(0, 1f);
        if (miss)
        {
            unitAnim.MissEffect();
            if (netObj != null)
            {
                DamageEvtSend(actHealth, 1);
            }
        }
        else
        {
            damage -= actArmor;
            if (damage > 0)
            {
                // The clamp keeps health within 0..settings.health, so the check against 0 below
                // catches every lethal hit.
                actHealth = Mathf.Clamp(actHealth - damage, 0, settings.health);
                UpdateHealthBar(false);
                if (netObj != null)
                {
                    DamageEvtSend(actHealth, 0);
                }
                if (actHealth <= 0)
                    Die();
                else
                    unitAnim.TakeDamage();
            }
        }


    }
    private void DamageEvtSend(float actHp, int _result)
    {
        DamageEvtClass data = new DamageEvtClass()
        {
            actHealth = actHp,
            result = _result
        };
        netObj.SendEvent(2, MessagePackSerializer.Serialize(data), false);
    }
    /// <summary>
    /// Takes the owner's health value as it is and replays the miss, hurt or death locally.
    /// </summary>
    void DamageEvt(DamageEvtClass dmgData)
    {
        actHealth = Mathf.Clamp(dmgData.actHealth, 0, settings.health);
        UpdateHealthBar(false);
        if (dmgData.result == 1)
        {
            unitAnim.MissEffect();
        }
        else
        {
            if (actHealth <= 0)
                Die();
            else
                unitAnim.TakeDamage();
        }

    }

    /// <summary>
    /// Skips the avoidance roll but still subtracts armor, and reports the result as 2.
    /// </summary>
    public void TrueDamage(float damage)
    {
        if (!behaviourEnabled || (team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
        {
            return;
        }
        damage -= actArmor;
        if (damage>0)
        {
            actHealth = Mathf.Clamp(actHealth - damage, 0, settings.health);
            if (netObj != null)
            {
                DamageEvtSend(actHealth, 2);
            }
            UpdateHealthBar(false);
            if (actHealth<=0)
                Die();
            else
                unitAnim.TakeDamage();
        }
    }

    /// <summary>
    /// Ignored after death; the value is clamped to the base health, and no network event is sent
    /// from here.
    /// </summary>
    public virtual void TakeHeal(float value)
    {
        if (death) return;

        actHealth = Mathf.Clamp(actHealth + value, 0, settings.health);
        UpdateHealthBar(false);
    }

    void TakeHealEvtSend(float actHp)
    {
        DamageEvtClass data = new DamageEvtClass()
        {
            actHealth = actHp,
        };
        netObj.SendEvent(6, MessagePackSerializer.Serialize(data), false);
    }
    /// <summary>
    /// Sets health to the value received instead of adding to it.
    /// </summary>
    void TakeHealEvt(DamageEvtClass dmgData)
    {
        if (death) return;

        actHealth = Mathf.Clamp(dmgData.actHealth, 0, settings.health);
        UpdateHealthBar(false);

    }

    /// <summary>
    /// The death flag makes repeated calls harmless. Death listeners fire before anything else is
    /// released, so attackers drop this unit as their target. The final cleanup waits for the death
    /// animation's callback.
    /// </summary>
    public virtual void Die()
    {
        if (death) return;

        attacks = false;
        jumpPreparation = false;
        behaviourEnabled = false;
        Move(0);
        death = true;
        CallDeathEvt();
        if (capturedObject!=null)
        {
            capturedObject.Leave();
            UnlockUnit();
        }
        gameObject.layer = LayerMask.NameToLayer("DeadUnit");
        
        unitAnim.Die(()=> {
            DeInit();
        });
    }

    /// <summary>
    /// Hides the bar when health reaches 0, and when it is full only if hideIfFull is true;
    /// otherwise the bar is shown.
    /// </summary>
    protected void UpdateHealthBar(bool hideIfFull = true)
    {
        if (healthBar != null)
        {
            healthBar.SetPercent(actHealth / settings.health);

            if (actHealth >= settings.health)
            {
                if (hideIfFull)
                    healthBar.Hide();
            }
            else if (actHealth <= 0)
            {
                healthBar.Hide();
            }
            else
            {
                healthBar.Show();
            }
        }
    }

    //end of Utilities
    #endregion

    protected virtual void Grounded()
    { }

    protected virtual void Landed()
    { }

    protected virtual void OnFly()
    { }

    #region Logick section

    /// <summary>
    /// Ticks ten times per second until behaviourEnabled turns false.
    /// </summary>
    protected IEnumerator AIUpdate()
    {
        behaviourEnabled = true;
        while (behaviourEnabled)
        {
            UpdateBehaviour();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// The forward sensor is read even while the unit is disabled, so forwardObstacle stays
    /// current.
    /// </summary>
    protected virtual void FastUpdateBehaviour()
    {
        if (forwardSensor != null)
        {
            forwardObstacle = forwardSensor.IsOverlapped();
        }
        else
        {
            forwardObstacle = false;
        }
        if (!behaviourEnabled)
            return;
    }

    /// <summary>
    /// Grounded requires sensor contact and no upward speed above 0.01. Without a ground sensor the
    /// unit always counts as grounded.
    /// </summary>
    protected virtual void UpdateBehaviour()
    {        
        if (groundSensor != null)
        {
            grounded = groundSensor.IsOverlapped() && rb.velocity.y<0.01f;
        }
        else
        {
            grounded = true;
        }

        //Landed
        if (isLanded != prevLanded)
        {
            prevLanded = isLanded;
            UpdateObstacleLayers();
        }
            
        if (!grounded && prevGrounded)
        {
            OnFly();
        }
        // On touchdown the jump count resets at once, but canJump and isLanded wait for the
        // landing animation to finish.
        if (grounded && !prevGrounded)
        {
            Grounded();
            jumpCnt = 2;
            unitAnim.Landed(()=> {
                canJump = true;
                isLanded = true;                
                Landed();
            });
        }

        prevGrounded = grounded;
    }

    /// <summary>
    /// In the air the forward sensor sees only enemy units and the team's obstacles; after landing
    /// it also sees ground, enemy towers and other objects, and enemy and neutral watch towers.
    /// </summary>
    protected virtual void UpdateObstacleLayers()
    {
        if (forwardSensor == null)
        {
            return;
        }

        LayerMask obstMask = enemy.settings.units | team.settings.obstacles;
        if (isLanded)
        {
            obstMask = obstMask | (LayerMask.GetMask("Ground") | enemy.settings.tower | enemy.settings.other | enemy.settings.watchTower | LayerMask.GetMask("NeutralWatchTower"));
        }
        forwardSensor.SetMask(obstMask);
    }

    /// <summary>
    /// Cancel comes before the flag is cleared, so the target's death listener is removed.
    /// </summary>
    public void DisableUnit()
    {
        Move(0);
        Cancel();
        behaviourEnabled = false;
    }

    /// <summary>
    /// Walks the invocation list so that a handler already registered is not added a second time
    /// and therefore fires once.
    /// </summary>
    public void OnDeadEvtReg(Action<IDamagable> act)
    {
        if (deathEvt != null)
        {
            Delegate[] delegates = deathEvt.GetInvocationList();
            foreach (var d in delegates)
                if (d == (Delegate)act) return;
        }

        deathEvt += act;
    }

    public void OnDeadEvtUnReg(Action<IDamagable> act)
    {
        deathEvt -= act;
    }

    /// <summary>
    /// Clearing the delegate after invoking it means each listener runs at most once, and DeInit
    /// does not have to unregister them.
    /// </summary>
    protected void CallDeathEvt()
    {
        if (deathEvt != null)
        {
            deathEvt(this);
            deathEvt = null;
        }
    }

    /// <summary>
    /// Gravity scale is 1 while grounded or rising at 3 or more and 2.5 otherwise: rising at 5
    /// gives 1, and rising at 1 or falling gives 2.5. Being airborne cancels the jump wind-up and
    /// any attack.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        FastUpdateBehaviour();
        if (!grounded)
        {            
            unitAnim.Fall(rb.velocity.y);
            jumpPreparation = false;
            isLanded = false;
            attacks = false;
        }

        rb.gravityScale = (rb.velocity.y >= 3f) || grounded ? 1 : 2.5f;
    }

    #region Initialization

    protected bool initilized;
    /// <summary>
    /// Order matters: enemy must be resolved and the health bar created before PostInit, which
    /// turns toward the enemy and resets health. The sync hooks are attached 0.5 s of real time
    /// later.
    /// </summary>
    public virtual void Init()
    {
        initilized = true;
        lockMovements = false;
        canJump = true;
        rb.simulated = true;

        netObj = GetComponent<NetObject>();

        if (netObj != null)
        {
            netObj.EventReceivedEvt += ReceiveEvent;
        }
        enemy = BaseGameController.inst.GetEnemy(team);
        healthBar = HealthBarsCtrl.instance.GetAttachHealthBar();
        healthBar.Init(unitAnim.transform, healthPos, 1f, team.color);
        healthBar.Hide();
        healthBar.SetPercent(1f);
        unitAnim.controller = this;
        unitAnim.InitVisual(settings, team);
        jumpingToPoint = false;        
        PostInit();
        StartCoroutine(DelayInit());
    }

    /// <summary>
    /// Only units of the local team send automatic snapshots; the others only receive them.
    /// </summary>
    protected virtual void DelayedInit()
    {
        if (netObj != null)
        {
            netObj.BuildDataForUpdate = OnGetDataForUpdate;
            netObj.DataUpdatedEvt = DataUpdated;
           
            netObj.rtObjAutoUpdate = (team == BaseGameController.inst.myTeam);
        }
    }
    private IEnumerator DelayInit()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        DelayedInit();
    }

    /// <summary>
    /// Spawns at the tower plus spawnOffset scaled by the tower's world scale, so an offset of
    /// (2,0) on a tower with scale (-1,1) lands 2 units to the left.
    /// </summary>
    public virtual void PostInit()
    {
        UpdateZPos();

        //Set spawnPoint
        SetUnitPos((Vector2)team.tower.transform.position + Vector2.Scale(spawnOffset, team.tower.transform.lossyScale));

        UnlockUnit();
        gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.units);

        if (groundSensor != null)
        {
            // The ground sensor detects every layer that the unit's own layer collides with.
            groundSensor.SetMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            //Update ground status
            grounded = groundSensor.IsOverlapped();            
        }

        prevGrounded = grounded;
        isLanded = grounded;
        UpdateObstacleLayers();

        //Init Actual values
        actHealth = settings.health;
        actAtackDamageMin = settings.atackDamageMin;
        actAtackDamageMax = settings.atackDamageMax;
        actAtackRate = settings.atackRate;
        actMoveSpeed = settings.moveSpeed;
        actArmor = settings.armor;
        actAvoidence = settings.avoidence;
        death = false;
        behaviourEnabled = true;
        attacks = false;
        jumpPreparation = false;
        //Orient to enemy
        OrientTo(enemy.GetTarget().position);

        StartCoroutine(AIUpdate());
        // Units owned by another peer never attack on their own; their attacks arrive as events.
        if ((team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
            canAttack = false;
        else
            canAttack = true;

        // Baseline that SettingsChanged uses to rescale health.
        prevSetHealth = settings.health;
    }

    /// <summary>
    /// The initilized flag lets DeInit run only once. Only the owner broadcasts event -1, so the
    /// units it reaches do not echo it back. The object goes to the pool or is destroyed before the
    /// network hooks are removed.
    /// </summary>
    public virtual void DeInit()
    {
        if (initilized)
        {
            initilized = false;
            //send DeinitEvt
            if ((team == BaseGameController.inst.myTeam) && (SparksNet.rt != null) && (netObj != null))
            {
                DeInitEvtSend();
            }

            if (targetDamagable != null)
            {
                targetDamagable.OnDeadEvtUnReg(TargetDeath);
                targetDamagable = null;
            }

            DisableUnit();

            if (healthBar != null)
            {
                healthBar.DeInit();
                healthBar = null;
            }
            if (capturedObject != null)
            {
                capturedObject.Leave();
                capturedObject = null;
            }

            if (team != null)
            {
                team.RemoveUnit(this);
                team = null;
            }

            enemy = null;            

            StopAllCoroutines();
            jumpingToPoint = false;

            IPoolable poolable = GetComponent<IPoolable>();
            if (poolable != null)
            {
                poolable.ReturnToPool();
            }
            else
            {
                Destroy(gameObject);
            }
            if (netObj != null)
            {
                netObj.rtObjAutoUpdate = false;
                netObj.BuildDataForUpdate = null;
                netObj.DataUpdatedEvt = null;
                netObj.spawner.UnregisterObject(netObj.id);
                netObj.EventReceivedEvt -= ReceiveEvent;
            }
        }
    }
    /// <summary>
    /// Event -1 carries a one-byte payload that the receiver never reads.
    /// </summary>
    void DeInitEvtSend()
    {
        byte[] def = new byte[1];        
        netObj.SendEvent(-1, def, false);
    }
    void DeInitEvt()
    {
        DeInit();
    }
    #endregion Initialization

    #region Network 
    /// <summary>
    /// Keeps the health fraction when the base health changes: 40 out of 100 becomes 60 when the
    /// base rises to 150.
    /// </summary>
    protected virtual void SettingsChanged()
    {
        if (prevSetHealth!=0)
        {
            actHealth *= settings.health / prevSetHealth;
        }
        else
        {
            actHealth = settings.health;
        }
        actAtackDamageMin = settings.atackDamageMin;
        actAtackDamageMax = settings.atackDamageMax;
        actAtackRate = settings.atackRate;
        actMoveSpeed = settings.moveSpeed;
        actArmor = settings.armor;
        actAvoidence = settings.avoidence;    
        prevSetHealth = settings.health;
    }

    float prevSetHealth;

    protected virtual void Start()
    {
        if (settings != null)
        {
            settings.Subscribe(SettingsChanged);
        }
    }

    protected virtual void OnDestroy()
    {
        if (settings != null)
        {
            settings.Unscribe(SettingsChanged);
        }
    }

    /// <summary>
    /// Moves the transform directly instead of the rigidbody, at 75% speed in the air, so a move
    /// speed of 4 gives 3. The rigidbody's own velocity is added to velocity afterwards.
    /// </summary>
    protected virtual void Update()
    {
        if (moveDirection != 0 && !lockUnit && !lockMovements)
        {
            SetDirection(moveDirection > 0);
            unitAnim.Walk(1f);
            if (!grounded)
            {
                velocity.x = actMoveSpeed * 0.75f * moveDirection; ;
            }
            else
            {
                velocity.x = actMoveSpeed * moveDirection;
            }
            SetUnitPos((Vector2)transform.position + Const.V2_RIGHT * (velocity.x * Time.deltaTime));
        }
        else
        {
            velocity.x = 0;
            unitAnim.Stop();
        }
        velocity.y = rb.velocity.y;
        velocity.x += rb.velocity.x;
    }

    /// <summary>
    /// Indices: 1 attack, 2 damage result, 3 jump, 4 capture, 5 heal, 6 heal result, -1 deinit; any
    /// other index goes to SpecEvent.
    /// </summary>
    private void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            case 1:
                AtackEvtClass atackData = MessagePackSerializer.Deserialize<AtackEvtClass>(evtData);
                AtackEvt(atackData);                
                break;
            case 2:
                DamageEvtClass dmgData = MessagePackSerializer.Deserialize<DamageEvtClass>(evtData);
                DamageEvt(dmgData);
                break;
            case 3:
                JumpEvtClass jumpData = MessagePackSerializer.Deserialize<JumpEvtClass>(evtData);
                JumpEvt(jumpData);
                break;
            case 4:
                CaptureEvtClass captureData = MessagePackSerializer.Deserialize<CaptureEvtClass>(evtData);
                CaptureEvt(captureData);
                break;
            case 5:
                AtackEvtClass healData = MessagePackSerializer.Deserialize<AtackEvtClass>(evtData);
                HealEvt(healData);
                break;
            case 6:
                DamageEvtClass healDmgData = MessagePackSerializer.Deserialize<DamageEvtClass>(evtData);
                TakeHealEvt(healDmgData);
                break;
            case -1:
                DeInitEvt();
                break;
            default:
                SpecEvent(evtIndex, evtData, senderPeer);
                break;
        }
    }

    /// <summary>
    /// Subclasses override this to handle their own event indices.
    /// </summary>
    protected virtual void SpecEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        Debug.LogError("Wrong event index "+evtIndex+" in "+gameObject.name);
    }

    private byte[] OnGetDataForUpdate()
    {
        autoUpdateData.pos = transform.position;
        autoUpdateData.vel = rb.velocity;
        return MessagePackSerializer.Serialize(autoUpdateData);
    }

    /// <summary>
    /// Velocity is left alone while the body is kinematic, that is, while the unit is locked on a
    /// tower.
    /// </summary>
    private void DataUpdated(byte[] data)
    {
        autoUpdateData = MessagePackSerializer.Deserialize<AutoUpadateClass>(data);
        unitAnim.PrepareLagInterpolation();
        SetUnitPos(autoUpdateData.pos);
        if (rb.bodyType != RigidbodyType2D.Kinematic)
        {
            rb.velocity = autoUpdateData.vel;
        }
        unitAnim.LagIntepolation();
    }
    #endregion Network


    #endregion

}
