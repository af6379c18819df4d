/*
 * Init resets a tower for a round. In a network game it also registers the tower with the
 * session's default spawner under netId and listens for its health events. Ownership is the team
 * field plus a physics layer chosen from it, and the occupant and that unit's capturedTower point
 * at each other. Only the side that counts a health change applies it; that side sends the clamped
 * value as event 1 so the other side sets the same health. Reaching zero destroys the tower, fires
 * the death callbacks once and drops the occupant.
 */
using System;
using UnityEngine;
using MessagePack;

//Neutral tower on the field: a unit captures it and fights from its top.
//Damaged and free, it has to be repaired before it can be captured again.
public class WatchTowerCtrl : MonoBehaviour, ICapturable, IDamagable
{
    [MessagePackObject]
    public class DamageEvtClass
    {
        [Key("0")]
        public float actHealth;
    }

    public string netId;
    public Collider2D bodyCollider;
    public Transform unitPlace;
    public Vector2 healthPos;
    public float health;
    public float armor;

    [Space(5), Header("Actual Values")]
    public float actHealth;
    public bool destroyed;
    public Team team;
    public UnitController occupant;

    private NetObject netObj;
    private HealthBar healthBar;
    private Action<IDamagable> deathEvt;

    public void Init()
    {
        // Registered once per object; later Init calls keep the same net object and listener.
        if (SparksNet.rt != null && netObj == null)
        {
            netObj = SparksNet.rt.defaultSpawner.ReRegisterKnownObj(gameObject, netId);
            netObj.EventReceivedEvt += ReceiveEvent;
        }
        if (healthBar == null)
        {
            healthBar = HealthBarsCtrl.instance.GetAttachHealthBar();
            healthBar.Init(transform, healthPos, 1f, Color.white);
        }

        occupant = null;
        SetTeam(null);
        destroyed = false;
        deathEvt = null;
        gameObject.SetActive(true);
        SetHealth(health);
    }

    void SetTeam(Team newTeam)
    {
        team = newTeam;
        if (team == null)
            gameObject.layer = LayerMask.NameToLayer("NeutralWatchTower");
        else
            gameObject.layer = LayerHelper.GetFirstLayerIndex(team.settings.watchTower);
    }

    #region Capture
    public bool CanBeCaptured()
    {
        // A damaged tower must be healed to full before capture, and a destroyed or occupied one
        // cannot be taken.
        return !destroyed && occupant == null && !IsRepairable();
    }

    public void Capture(Team newTeam)
    {
        SetTeam(newTeam);
    }

    public CapturableType GetCapturableType()
    {
        return CapturableType.WATCH_TOWER;
    }

    //returns the point where the unit stands
    public Vector2 PlaceUnit(UnitController newUnit)
    {
        occupant = newUnit;
        occupant.capturedTower = this;
        return unitPlace.position;
    }

    public void Leave()
    {
        if (occupant == null)
            return;
        occupant.capturedTower = null;
        occupant = null;
        SetTeam(null);
    }
    #endregion

    #region Damage
    public bool IsRepairable()
    {
        return !destroyed && actHealth < health;
    }

    public bool IsActive()
    {
        return !destroyed;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Team GetTeam()
    {
        return team;
    }

    public T GetComp<T>()
    {
        return GetComponent<T>();
    }

    //in a network game the owner's side counts the damage, the lead's side counts it for a free tower
    bool IsRemote()
    {
        if (SparksNet.rt == null)
            return false;
        if (team == null)
            return !BaseGameController.inst.rtLead;
        return team != BaseGameController.inst.myTeam;
    }

    public void Damage(float damage)
    {
        // Armor is subtracted first: damage 10 against armor 3 deals 7. Damage at or below the
        // armor deals nothing, as TrueDamage ignores values of zero or less.
        TrueDamage(damage - armor);
    }

    public void TrueDamage(float damage)
    {
        if (destroyed || damage <= 0 || IsRemote())
            return;
        // The clamped value is sent before it is applied here, so the other side gets the same
        // health.
        SendHealth(actHealth - damage);
        SetHealth(actHealth - damage);
    }

    public void TakeHeal(float value)
    {
        if (destroyed || IsRemote())
            return;
        SendHealth(actHealth + value);
        SetHealth(actHealth + value);
    }

    void SetHealth(float hp)
    {
        actHealth = Mathf.Clamp(hp, 0, health);
        healthBar.SetPercent(actHealth / health);
        // The bar shows only while the tower is damaged but alive; full and zero health hide it.
        if (actHealth < health && actHealth > 0)
            healthBar.Show();
        else
            healthBar.Hide();

        // Also reached from a received health event, so both sides destroy the tower.
        if (actHealth <= 0)
            Die();
    }

    void Die()
    {
        destroyed = true;
        if (deathEvt != null)
        {
            deathEvt(this);
            // Cleared after the call so the callbacks fire once per destruction.
            deathEvt = null;
        }
        //the unit on the top falls down
        if (occupant != null)
        {
            occupant.capturedTower = null;
            occupant.UnlockUnit();
            occupant = null;
        }
        SetTeam(null);
        gameObject.SetActive(false);
    }

    public void OnDeadEvtReg(Action<IDamagable> act)
    {
        if (deathEvt != null)
        {
            // A delegate already in the list is not added twice, so repeated registration still
            // fires once.
            Delegate[] invlst = deathEvt.GetInvocationList();
            for (int i = 0; i < invlst.Length; i++)
                if (invlst[i] == (Delegate)act)
                    return;
        }
        deathEvt += act;
    }

    public void OnDeadEvtUnReg(Action<IDamagable> act)
    {
        deathEvt -= act;
    }
    #endregion

    #region Network
    void SendHealth(float hp)
    {
        if (netObj != null)
        {
            DamageEvtClass data = new DamageEvtClass();
            data.actHealth = Mathf.Clamp(hp, 0, health);
            // Sent unreliably as event 1, so a lost packet leaves the other side with the old
            // health until the next change.
            netObj.SendEvent(1, MessagePackSerializer.Serialize(data), false);
        }
    }

    void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        if (evtIndex == 1)
        {
            DamageEvtClass dmgData = MessagePackSerializer.Deserialize<DamageEvtClass>(evtData);
            // A destroyed tower ignores late health events until Init resets it.
            if (!destroyed)
                SetHealth(dmgData.actHealth);
        }
        else
        {
            Debug.LogError("Wrong event index " + evtIndex + " in " + gameObject.name);
        }
    }

    void OnDestroy()
    {
        if (SparksNet.rt != null)
        {
            SparksNet.rt.defaultSpawner.UnregisterObject(netId);
        }
    }
    #endregion
}
