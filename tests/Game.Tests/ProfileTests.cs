/*
 * Checks a player's gold, level progress and unit cards. NewPlayer resets the engine and empties a
 * shared prefs file. It then builds a MyLocalPlayer with blank save data, a default set, one
 * season of five levels, and a MyResources with no texts. It steps once and adds gold through
 * MyResources, and the tests read that gold back as gameSaveData.res[0]. The last test builds the
 * menu scene instead and levels an archer through AllArmySettings.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    // A fresh profile with its resources panel; the gold goes in the way the game adds it.
    static MyLocalPlayer NewPlayer(int gold)
    {
        Engine.Reset();
        PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "ProfileTests.txt");
        // DeleteAll clears what an earlier test saved in the shared file, so the profile starts
        // empty.
        PlayerPrefs.DeleteAll();
        MyLocalPlayer player = null;
        Engine.Build(() =>
        {
            player = new GameObject("Player").AddComponent<MyLocalPlayer>();
            player.playerData = new MyLocalPlayer.LocalPlayerSaveData();
            player.gameSaveData = new MyLocalPlayer.GameSaveData();
            player.defaultPlayerSet = ScriptableObject.CreateInstance<LocalPlayerSO>();
            LevelsSO levels = ScriptableObject.CreateInstance<LevelsSO>();
            levels.seasons = new List<LevelsSO.Season> { new LevelsSO.Season { lvls = new List<GameInfo>() } };
            for (int i = 0; i < 5; i++)
                levels.seasons[0].lvls.Add(ScriptableObject.CreateInstance<GameInfo>());
            player.localLevels = levels;
            MyResources res = new GameObject("Resources").AddComponent<MyResources>();
            res.resTexts = new TMPro.TMP_Text[0];
        });
        // The step comes before MyResources.inst is used to add the gold.
        Engine.Step();
        MyResources.inst.AddResource(MyResources.ResourceType.Gold, gold);
        return player;
    }

    [Fact]
    public void SpentGoldRefusesWhenShort()
    {
        MyLocalPlayer player = NewPlayer(50);
        // 80 against 50 is refused and the gold stays untouched, while 30 leaves 20.
        Assert.False(player.SpentGold(80));
        Assert.Equal(50, player.gameSaveData.res[0]);
        Assert.True(player.SpentGold(30));
        Assert.Equal(20, player.gameSaveData.res[0]);
    }

    [Fact]
    public void UpdateProgressRaisesTheCeilingOnlyOnce()
    {
        MyLocalPlayer player = NewPlayer(0);
        // Only the first call with level 2 returns true. Repeating it, or passing level 1, returns
        // false. Season progress then reads 3 and the next level reads 2.
        Assert.True(player.UpdateProgress(0, 2));
        Assert.False(player.UpdateProgress(0, 2));
        Assert.False(player.UpdateProgress(0, 1));
        Assert.Equal(3, player.GetSeasonProgress(0));
        Assert.Equal(2, player.GetNextLvl());
    }

    [Fact]
    public void AddCardsUnlocksAndLevelUpSpendsThePrice()
    {
        MyLocalPlayer player = NewPlayer(20);
        BaseSettings lvl0 = ScriptableObject.CreateInstance<BaseSettings>();
        BaseSettings lvl1 = ScriptableObject.CreateInstance<BaseSettings>();
        lvl0.unitKey = lvl1.unitKey = "Archer";
        lvl0.next = lvl1;
        lvl0.cardsNeeded = 2;
        lvl1.cardsNeeded = 4;
        lvl0.cardPrice = new Price { type = MyResources.ResourceType.Gold, value = 30 };
        // A unit starts at lvl -1. One card brings it to level 0 and makes it available through
        // player.GetUnit.
        UnitData unit = new UnitData { settings = lvl0, lvl = -1 };

        unit.AddCards(1);
        Assert.Equal(0, unit.lvl);
        Assert.Equal(0, player.GetUnit("Archer").lvl);
        // With one card of two needed, the level up fails. With three cards it still fails,
        // because 20 gold is short of the 30 price. Adding 15 makes 35, and the level up leaves 5.
        Assert.False(unit.LevelUp());
        unit.AddCards(2);
        Assert.False(unit.LevelUp());
        Assert.Equal(20, player.gameSaveData.res[0]);

        MyResources.inst.AddResource(MyResources.ResourceType.Gold, 15);
        Assert.True(unit.LevelUp());
        Assert.Equal(1, player.GetUnit("Archer").lvl);
        Assert.Equal(5, player.gameSaveData.res[0]);
    }

    // The menu's card levels end at the top one: an archer with cards and gold to spare levels up to it, no further.
    [Fact]
    public void LevelUpStopsAtTheTopCardLevel()
    {
        Engine.Reset();
        PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "ProfileTests.txt");
        PlayerPrefs.DeleteAll();
        Engine.Build(MenuScene.Build);
        Engine.Step();
        MyResources.inst.AddResource(MyResources.ResourceType.Gold, 10000);
        AllArmySettings all = AllArmySettings.inst;
        all.GetUnitDataBySerData(MyLocalPlayer.inst.GetUnit("Archer")).AddCards(100);
        // Up to ten level ups are tried, stopping at the first refusal. 100 cards and 10000 gold
        // leave the top level as the only limit.
        for (int i = 0; i < 10 && all.GetUnitDataBySerData(MyLocalPlayer.inst.GetUnit("Archer")).LevelUp(); i++)
        {
        }
        Assert.Equal(all.GetMaxLvl("Archer"), MyLocalPlayer.inst.GetUnit("Archer").lvl);
    }
}
