/*
 * Keeps payload, tower and unit settings the same on all networked peers. Start registers the
 * object under netId and subscribes ReceiveEvent. SendP, SendT and SendU find the given settings
 * object's position in its array and send its values with an event code: 1 for payloads, 2 for
 * towers, and 11 to 15, one per unit kind. On the other peer, ReceiveEvent deserializes by that
 * code and writes the values into the object at the same index of its own array. For towers and
 * units it then calls Apply. Only indexes travel, so pSettings, tSettings and uSettings must hold
 * matching objects in the same order on every peer.
 */
using GameSparks;
using MessagePack;
using UnityEngine;
public class TestSettingsSynch : MonoBehaviour
{
    /// <summary>
    /// Set to the instance in Awake and cleared in OnDestroy; with several instances, the last
    /// Awake wins.
    /// </summary>
    public static TestSettingsSynch inst;
    /// <summary>
    /// The id passed to ReRegisterKnownObj in Start.
    /// </summary>
    public string netId;
    public PayloadSettings[] pSettings;
    public TowerSettings[] tSettings;
    public UnitSettings[] uSettings;
    /// <summary>
    /// Stays null when SparksNet.rt was absent at Start, and every Send method then returns without
    /// sending.
    /// </summary>
    private NetObject netObj;

    private void Awake()
    {
        inst = this;
    }
    private void OnDestroy()
    {
        inst = null;
    }


    /// <summary>
    /// Sends event 1 with the explosion values of set. The lookup compares references, so only an
    /// object that is itself in pSettings is found. Any other object, or null, leaves ind at -1,
    /// and nothing is sent.
    /// </summary>
    public void SendP(PayloadSettings set)
    {

        if (netObj == null) return;

        int ind = -1;
        for (int i = 0; i < pSettings.Length; i++)
        {
            if (pSettings[i] == set)
            {
                ind = i;
                break;
            }
        }

        if (ind >= 0)
        {
            var evt = new PEvtClass()
            {
                index = ind,
                exploadRadius=set.exploadRadius,
                exploadForce=set.exploadForce,
                exploadDamage=set.exploadDamage
            };
            // Plain MessagePack with no extra encoding; ReceiveEvent deserializes the same way.
            netObj.SendEvent(1, MessagePackSerializer.Serialize(evt), true);
        }

    }
    /// <summary>
    /// Works like SendP but for towers: event 2 carries energy income, armor and health, and is
    /// sent only when set is found in tSettings by reference.
    /// </summary>
    public void SendT(TowerSettings set)
    {
        if (netObj == null) return;

        int ind = -1;
        for (int i = 0; i < tSettings.Length; i++)
        {
            if (tSettings[i] == set)
            {
                ind = i;
                break;
            }
        }

        if (ind >= 0)
        {
            var evt = new TEvtClass()
            {
                index=ind,
                energyIncome=set.energyIncome,
                armor=set.armor,
                health = set.health
            };
            netObj.SendEvent(2, MessagePackSerializer.Serialize(evt), true);
        }

    }
    /// <summary>
    /// Finds set in uSettings by reference, then uses t, compared against the
    /// UnitSettings.SettingsType constants, to choose the message type. t must match the real class
    /// of set, because SendUW, SendUA, SendUG and SendUS cast to that class and a mismatch throws
    /// InvalidCastException. A t with no matching case sends nothing.
    /// </summary>
    public void SendU(UnitSettings set, int t)
    {
        if (netObj == null) return;

        int ind = -1;
        for (int i = 0; i < uSettings.Length; i++)
        {
            if (uSettings[i] == set)
            {
                ind = i;
                break;
            }
        }

        if (ind >= 0)
        {
            switch (t)
            {
                case UnitSettings.SettingsType.weak:
                    SendUW(set, ind);
                    break;
                case UnitSettings.SettingsType.archer:
                    SendUA(set, ind);
                    break;
                case UnitSettings.SettingsType.giant:
                    SendUG(set, ind);
                    break;
                case UnitSettings.SettingsType.soldier:
                    SendUS(set, ind);
                    break;
                case UnitSettings.SettingsType.ork:
                    SendUO(set, ind);
                    break;
            }
        }
    }

    /// <summary>
    /// Event 11: armor and attack damage are read through the WeakUnitSettings cast, and the other
    /// fields through the base type.
    /// </summary>
    private void SendUW(UnitSettings set,int index)
    {
       
        var s = ((WeakUnitSettings)set);
        var evt = new UWEvtClass()
        {
            index = index,
            armor = s.armor,
            atackDamageMin =s.atackDamageMin,
            atackDamageMax = s.atackDamageMax,
            atackRate = set.atackRate,
            avoidence = set.avoidence,
            buildTime = set.buildTime,
            health = set.health,
            moveSpeed = set.moveSpeed,
            price = set.price,
        };
        netObj.SendEvent(11,MessagePackSerializer.Serialize(evt), true);
    }
    /// <summary>
    /// Event 12 adds the archer's range attack rate and range damage bounds to the common unit
    /// fields.
    /// </summary>
    private void SendUA(UnitSettings set, int index)
    {

        var s = ((ArcherUnitSettings)set);
        var evt = new UAEvtClass()
        {
            index = index,
            armor = s.armor,
            atackDamageMin = s.atackDamageMin,
            atackDamageMax = s.atackDamageMax,
            atackRate = set.atackRate,
            avoidence = set.avoidence,
            buildTime = set.buildTime,
            health = set.health,
            moveSpeed = set.moveSpeed,
            price = set.price,
            rangeAtackRate = s.rangeAtackRate,
            rangeDamageMin = s.rangeDamageMin,
            rangeDamageMax = s.rangeDamageMax,
        };
        netObj.SendEvent(12, MessagePackSerializer.Serialize(evt), true);
    }
    /// <summary>
    /// Event 13 adds the splash damage percent and the limit on splashed units.
    /// </summary>
    private void SendUG(UnitSettings set, int index)
    {

        var s = ((GiantUnitSettings)set);
        var evt = new UGEvtClass()
        {
            index = index,
            armor = s.armor,
            atackDamageMin = s.atackDamageMin,
            atackDamageMax = s.atackDamageMax,
            atackRate = set.atackRate,
            avoidence = set.avoidence,
            buildTime = set.buildTime,
            health = set.health,
            moveSpeed = set.moveSpeed,
            price = set.price,
            maxSplashedUnits = s.maxSplashedUnits,
            splashDamagePercent = s.splashDamagePercent,
        };
        netObj.SendEvent(13, MessagePackSerializer.Serialize(evt), true);
    }
    /// <summary>
    /// Event 14 carries only the common unit fields.
    /// </summary>
    private void SendUS(UnitSettings set, int index)
    {

        var s = ((SoldierUnitSettings)set);
        var evt = new USEvtClass()
        {
            index = index,
            armor = s.armor,
            atackDamageMin = s.atackDamageMin,
            atackDamageMax = s.atackDamageMax,
            atackRate = set.atackRate,
            avoidence = set.avoidence,
            buildTime = set.buildTime,
            health = set.health,
            moveSpeed = set.moveSpeed,
            price = set.price,
           
        };
        netObj.SendEvent(14, MessagePackSerializer.Serialize(evt), true);
    }
    /// <summary>
    /// Event 15 needs no cast, because every field it sends is read from UnitSettings itself.
    /// </summary>
    private void SendUO(UnitSettings set, int index)
    {

        var evt = new UOEvtClass()
        {
            index = index,
            armor = set.armor,
            atackDamageMin = set.atackDamageMin,
            atackDamageMax = set.atackDamageMax,
            atackRate = set.atackRate,
            avoidence = set.avoidence,
            buildTime = set.buildTime,
            health = set.health,
            moveSpeed = set.moveSpeed,
            price = set.price,
            
        };
        netObj.SendEvent(15, MessagePackSerializer.Serialize(evt), true);
    }
    /// <summary>
    /// Receiving side of event 1. data.index is not range-checked, so an index outside pSettings
    /// throws. The values are written directly, and no Apply call follows here.
    /// </summary>
    private void RecP(PEvtClass data)
    {
        var set = pSettings[data.index];
        set.exploadDamage = data.exploadDamage;
        set.exploadForce = data.exploadForce;
        set.exploadRadius = data.exploadRadius;

    }
    /// <summary>
    /// Event 2 copies the tower values into the entry at the same index and then calls Apply(true).
    /// </summary>
    private void RecT(TEvtClass data)
    {
        var set = tSettings[data.index];
        set.energyIncome = data.energyIncome;
        set.armor = data.armor;
        set.health = data.health;
        set.Apply(true);
    }

    /// <summary>
    /// Event 11: the cast to WeakUnitSettings throws if the entry at that index is a different
    /// kind, so the unit arrays must line up kind by kind across peers.
    /// </summary>
    private void RecUW(UWEvtClass data)
    {
        var set = (WeakUnitSettings)uSettings[data.index];
        set.armor = data.armor;
        set.atackDamageMin =data.atackDamageMin;
        set.atackDamageMax = data.atackDamageMax;
        set.atackRate =data.atackRate;
        set.avoidence = data.avoidence;
        set.buildTime = data.buildTime;
        set.health = data.health;
        set.moveSpeed = data.moveSpeed;
        set.price = data.price;
        set.Apply(WeakUnitSettings.SettingsType.weak, true);
        
    }
    /// <summary>
    /// Event 12: the same as RecUW plus the three range fields, applied as archer.
    /// </summary>
    private void RecUA(UAEvtClass data)
    {
        var set = (ArcherUnitSettings)uSettings[data.index];
        set.armor = data.armor;
        set.atackDamageMin = data.atackDamageMin;
        set.atackDamageMax = data.atackDamageMax;
        set.atackRate = data.atackRate;
        set.avoidence = data.avoidence;
        set.buildTime = data.buildTime;
        set.health = data.health;
        set.moveSpeed = data.moveSpeed;
        set.price = data.price;
        set.rangeAtackRate = data.rangeAtackRate;
        set.rangeDamageMin = data.rangeDamageMin;
        set.rangeDamageMax = data.rangeDamageMax;
        set.Apply(ArcherUnitSettings.SettingsType.archer, true);
    }
    /// <summary>
    /// Event 13: adds the splash percent and the splashed-unit limit, applied as giant.
    /// </summary>
    private void RecUG(UGEvtClass data)
    {
        var set = (GiantUnitSettings)uSettings[data.index];
        set.armor = data.armor;
        set.atackDamageMin = data.atackDamageMin;
        set.atackDamageMax = data.atackDamageMax;
        set.atackRate = data.atackRate;
        set.avoidence = data.avoidence;
        set.buildTime = data.buildTime;
        set.health = data.health;
        set.moveSpeed = data.moveSpeed;
        set.price = data.price;
        set.splashDamagePercent = data.splashDamagePercent;
        set.maxSplashedUnits = data.maxSplashedUnits;
        set.Apply(GiantUnitSettings.SettingsType.giant, true);
    }
    /// <summary>
    /// Event 14: common fields only, applied as soldier.
    /// </summary>
    private void RecUS(USEvtClass data)
    {
        var set = (SoldierUnitSettings)uSettings[data.index];
        set.armor = data.armor;
        set.atackDamageMin = data.atackDamageMin;
        set.atackDamageMax = data.atackDamageMax;
        set.atackRate = data.atackRate;
        set.avoidence = data.avoidence;
        set.buildTime = data.buildTime;
        set.health = data.health;
        set.moveSpeed = data.moveSpeed;
        set.price = data.price;
        set.Apply(SoldierUnitSettings.SettingsType.soldier, true);
    }
    /// <summary>
    /// Event 15: written through the base type without a cast, applied as ork.
    /// </summary>
    private void RecUO(UOEvtClass data)
    {
        var set = uSettings[data.index];
        set.armor = data.armor;
        set.atackDamageMin = data.atackDamageMin;
        set.atackDamageMax = data.atackDamageMax;
        set.atackRate = data.atackRate;
        set.avoidence = data.avoidence;
        set.buildTime = data.buildTime;
        set.health = data.health;
        set.moveSpeed = data.moveSpeed;
        set.price = data.price;
        set.Apply(UnitSettings.SettingsType.ork, true);
    }


    /// <summary>
    /// Dispatches each event code to its deserializer and receiver, so these codes must match the
    /// ones the Send methods use. Any other code is logged as an error with this object's name;
    /// senderPeer is not used.
    /// </summary>
    private void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            case 1:
                RecP(MessagePackSerializer.Deserialize<PEvtClass>(evtData));
                break;
            case 2:
                RecT(MessagePackSerializer.Deserialize<TEvtClass>(evtData));
                break;
            case 11:
                RecUW(MessagePackSerializer.Deserialize<UWEvtClass>(evtData));
                break;
            case 12:
                RecUA(MessagePackSerializer.Deserialize<UAEvtClass>(evtData));
                break;
            case 13:
                RecUG(MessagePackSerializer.Deserialize<UGEvtClass>(evtData));
                break;
            case 14:
                RecUS(MessagePackSerializer.Deserialize<USEvtClass>(evtData));
                break;
            case 15:
                RecUO(MessagePackSerializer.Deserialize<UOEvtClass>(evtData));
                break;
            default:
                Debug.LogError("Wrong event index " + evtIndex + " in " + gameObject.name);
                break;
        }
    }
	void Start()
    {
        // Registers only when the network runtime exists and netObj is still unset, so
        // ReceiveEvent is subscribed at most once through this path.
        if (SparksNet.rt != null && netObj == null)
        {
            netObj = SparksNet.rt.defaultSpawner.ReRegisterKnownObj(gameObject, netId);
            netObj.EventReceivedEvt += ReceiveEvent;
        }
    }

    /// <summary>
    /// Applies every settings object with the flag false, passing SettingsType.none for the units.
    /// </summary>
    private void DelaydStart()
    {
        foreach (var s in pSettings)
        {
            s.Apply(false);
        }
        foreach (var s in tSettings)
        {
            s.Apply(false);
        }
        foreach (var s in uSettings)
        {
            s.Apply(WeakUnitSettings.SettingsType.none, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Payload of event 2. The string keys "0" to "3" define the wire format, so renaming a field
    /// changes nothing, while changing a key stops it matching peers that use the other key.
    /// </summary>
    [MessagePackObject]
    public class TEvtClass
    {
        [Key("0")]
        public int index;
        [Key("1")]
        public float energyIncome;
        [Key("2")]
        public float health;
        [Key("3")]
        public float armor;

    }
    /// <summary>
    /// Payload of event 1, with keys "0" to "3".
    /// </summary>
    [MessagePackObject]
    public class PEvtClass
    {
        [Key("0")]
        public int index;
        [Key("1")]
        public float exploadRadius;
        [Key("2")]
        public float exploadDamage;
        [Key("3")]
        public float exploadForce;
    }

    /// <summary>
    /// Payload of event 11: only the common fields inherited from UEvtClass.
    /// </summary>
    [MessagePackObject]
    public class UWEvtClass : UEvtClass
    { }
    /// <summary>
    /// Payload of event 12. Its keys start at "30", clear of the base class keys "0" to "9".
    /// </summary>
    [MessagePackObject]
    public class UAEvtClass : UEvtClass
    {
        [Key("30")]
        public float rangeDamageMin;
        [Key("31")]
        public float rangeDamageMax;
        [Key("32")]
        public float rangeAtackRate;
    }
    /// <summary>
    /// Payload of event 13, with extra keys "30" and "31".
    /// </summary>
    [MessagePackObject]
    public class UGEvtClass : UEvtClass
    {
        [Key("30")]
        public int maxSplashedUnits;
        [Key("31")]
        public float splashDamagePercent;
    }
    /// <summary>
    /// Payload of event 14, common fields only.
    /// </summary>
    [MessagePackObject]
    public class USEvtClass : UEvtClass
    {
    }
    /// <summary>
    /// Payload of event 15, common fields only.
    /// </summary>
    [MessagePackObject]
    public class UOEvtClass : UEvtClass
    {
    }
    /// <summary>
    /// Fields shared by every unit message, with keys "0" to "9". Subclasses inherit them, so a new
    /// common field needs a key that no subclass already uses.
    /// </summary>
    [MessagePackObject]
    public class UEvtClass
    {
        [Key("0")]
        public int index;
        [Key("1")]
        public float price;
        [Key("2")]
        public float buildTime;
        [Key("3")]
        public float health;
        [Key("4")]
        public float atackDamageMin;
        [Key("5")]
        public float atackDamageMax;
        [Key("6")]
        public float atackRate;
        [Key("7")]
        public float moveSpeed;
        [Key("8")]
        public float armor;
        [Key("9")]
        public float avoidence;
    }
}
