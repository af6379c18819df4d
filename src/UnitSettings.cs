/*
 * Holds a unit type's combat, cost and spawn parameters. OnEnable derives display values and
 * creates the subscriber list. Indexed getters return parameters 0–6 for display, and indexes 7
 * and above are routed through addParamsData. Apply notifies each subscriber and, unless the call
 * is marked as coming from the network, forwards the settings to TestSettingsSynch.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitSettings : BaseSettings
{
    public static class SettingsType
    {
        public const int weak = 1, archer = 2, giant = 3, soldier = 4, ork = 5, none = -1;
    }

    public float price; // cell cost
    //need for AI turn speed
    public float buildTime;
     
    
    [Space(5)][Header("Unit parameters")]
    public float health;
    public float atackDamageMin;
    public float atackDamageMax;
    public float atackRate;
    public float moveSpeed;
    public float armor;
    [Range(0, 1)]
    public float avoidence;
    public bool flying;
     
    // values for display
    [NonSerialized]
    public float tankPower;
    [NonSerialized]
    public float damagePerSec;
    [NonSerialized]
    public float avgDamage;
    [NonSerialized]
    public float healPerSec;
    //healer
    [NonSerialized]
    public float rangeDps;
    [NonSerialized]
    public bool range;

    /// <summary>
    /// Each armor point adds 3% of health to tankPower.
    /// </summary>
    const float armorKeoff = 0.03f;

    [Space(5)][Header("Spawn parameters")]
    public int spawnCnt =1;
    public bool canJump = true;

    List<Action> subscribes;
      

    protected virtual void CalcValues()
    {

        // Example: health 100, avoidence 0.2 and armor 10 give 100 × (1 + 0.2 + 0.3) = 150. With
        // damage 4–6 the average is 5, and an atackRate of 0.5 gives a damagePerSec of 10. The
        // healing and range values reset to zero, and subclasses may override this.
        tankPower = health * (1 + avoidence + armor * armorKeoff);
        avgDamage = (atackDamageMin + atackDamageMax) * 0.5f;
        damagePerSec = avgDamage / atackRate;
        healPerSec = 0;
        rangeDps = 0;
        range = false;
    }
    
    public virtual int GetParamDataNum(int num)
    {
        int nm = num;
        // Indexes below 7 pass through unchanged. Index 8, for example, returns addParamsData[1].
        if (num >= 7) nm = addParamsData[num - 7];
        return nm;
    }
    //attr settings
    public virtual string GetDispParamStr(int num)
    {
         

        switch (num)
        {
            case 0:
                return health.ToString("F1");

            
            case 1:
                return armor.ToString("F1");

       

            case 2:
                // Avoidence is stored as a 0–1 fraction and shown as a percent, so 0.25 is shown
                // as "25.0".
                return (avoidence * 100).ToString("F1");

            case 3:
                return ((atackDamageMin + atackDamageMax) * 0.5f).ToString("F1");

            case 4:
                return ((atackDamageMin + atackDamageMax) * 0.5f / atackRate).ToString("F1");

            case 5:
                return moveSpeed.ToString("F1");

            case 6:
                return buildTime.ToString("F1");
        }
        // Unknown indexes give an empty string, and GetDispParam returns -1 for them, in the same
        // index order.
        return String.Empty;
    }
    //set diff param values. 
    public virtual float GetDispParam(int num)
    {
        switch (num)
        {
            case 0:
                return health;

            case 1:
                return armor;
            case 2:
                return avoidence * 100;

            case 3:
                return (atackDamageMin + atackDamageMax) * 0.5f;

            case 4:
                return (atackDamageMin + atackDamageMax) * 0.5f / atackRate;

            case 5:
                return moveSpeed;

            case 6:
                return buildTime;

        }

        return -1;

    }

    void OnEnable()
    {
        CalcValues();
        // Each enable replaces the list, dropping earlier subscribers. Subscribe and Apply need
        // OnEnable to have run first.
        subscribes = new List<Action>();


    }

    public virtual void Apply(int t = -1, bool net = false)
    {
        if (subscribes.Count > 0)
        {
            foreach (var v in subscribes) v.Invoke();
        }
        // Passing net as true skips the forward to TestSettingsSynch. The t value is sent along
        // with the settings.
        if (!net && TestSettingsSynch.inst != null) TestSettingsSynch.inst.SendU(this, t);
    }

    //notify object about changes
    public void Subscribe(Action callback)
    {
        subscribes.Add(callback);
    }
    public void Unscribe(Action callback)
    {
        subscribes.Remove(callback);
    }

}
