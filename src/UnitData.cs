/*
 * Holds one unit's collection entry: its settings, level, card progress and flag bits. AddCards
 * and LevelUp change the level or progress, then copy the entry into a UnitSerData and pass it to
 * MyLocalPlayer, which saves it after a delay. A negative lvl means the unit is locked.
 */
using System;
using MessagePack;
using UnityEngine;
//used for collection building
[Serializable]
public class UnitData
{
    public BaseSettings settings;
    public int lvl;
    public int cardProgress;
    public int bools;
    public UnitData()
    {
    }
    public UnitSerData GetSerData()
    {
        UnitSerData udata = new UnitSerData()
        {
            key = settings.unitKey,
            lvl = lvl,
            progress = cardProgress,
            bools = bools
        };
        return udata;
    }
    public bool CanBeLvlUpped()
    {
        // A locked unit needs its own cardsNeeded, while an unlocked unit needs the next level's.
        // Both cases also need cardPrice.CheckResources.
        if (lvl >= 0) // unit unlocked
            return settings.next != null && settings.next.cardsNeeded <= cardProgress &&
                settings.cardPrice.CheckResources();
        else // not unlocked
            return settings.cardsNeeded <= cardProgress && settings.cardPrice.CheckResources();
    }
    public void AddCards(int num)
    {
        cardProgress += num;
        if (lvl < 0)
        {
            // if not unlocked
            if (cardProgress > 0)
            {
                // The first positive progress unlocks the unit. For example, lvl -1 with
                // cardsNeeded 10 plus 3 cards gives lvl 0 and cardProgress 10.
                lvl++;
                // correct extra cards
                if(cardProgress<settings.cardsNeeded) cardProgress = settings.cardsNeeded;
            }
        }
        MyLocalPlayer.inst.SetUnit(GetSerData());
        MyLocalPlayer.inst.SaveGameDelayed();
    }
    public bool LevelUp()
    {
        // The && means SpentResources runs only if the check passes. Progress is not reduced on
        // level up.
        if (CanBeLvlUpped() && settings.cardPrice.SpentResources()
            )
        {
            lvl++;
            MyLocalPlayer.inst.SetUnit(GetSerData());
            MyLocalPlayer.inst.SaveGameDelayed();
            return true;
        }
        else
            return false;
    }
}
[Serializable]
[MessagePackObject(false)]
public class UnitSerData
{
    /// <summary>
    /// MessagePack stores each field under its short key string.
    /// </summary>
    [Key("uk")]
    public string key; //unique unit key
    [Key("pr")]
    public int progress; // for lvl up / spec bools
    [Key("ub")]
    public int bools; //unit spec bools
    [Key("lv")]
    public int lvl = -1; // set for unlocked units
}
