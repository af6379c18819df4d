/*
 * Runs the early level scenes and checks each one's rules and outcome. Start resets the engine,
 * uses a shared prefs file, seeds the random generator and builds the given scene. It then takes
 * the battle from BattleScene.current and calls ReadyToStart in place of the brief's button. Tests
 * drive the level with Spawn, Kill and simulated time. They read the outcome through Result: 0
 * while no result window is open, otherwise the window's result (1 for a win, -1 for a loss).
 * LaterLevelTests starts its scenes through this Start.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EarlyLevelTests
{
    // The level scene, started, with the brief's "ready" clicked.
    internal static Battle Start(Action scene)
    {
        Engine.Reset();
        // Every level test uses this one fixed file, and nothing here deletes it, so whatever a
        // level saves stays for the next test.
        PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "LevelTests.txt");
        UnityEngine.Random.InitState(1);
        Engine.Build(scene);
        Engine.Step();
        // Engine.Build only runs the scene action, so the battle is looked up afterwards through
        // BattleScene.current.
        Battle b = BattleScene.current;
        b.gc.ReadyToStart();
        // One more step after ready lets the level start before the test reads it.
        Engine.Step();
        return b;
    }

    static int Result(Battle b)
    {
        return b.ui.winLose.gameObject.activeSelf ? b.ui.winLose.result : 0;
    }

    static UnitController Spawn(Battle b, int slot)
    {
        Team me = b.gc.myTeam;
        // Spawn asserts success, so the 100 energy added through AddEnergy must cover the cost of
        // the slot.
        me.AddEnergy(100f);
        Assert.True(me.spawner.spawners[slot].Spawn(me.army[slot]));
        return me.units[me.units.Count - 1];
    }

    static void Kill(IDamagable d)
    {
        // Hits of 10000 are repeated, up to 20 times, while the target stays active. The cap ends
        // the loop if the target never falls.
        for (int i = 0; i < 20 && d.IsActive(); i++)
            d.Damage(10000f);
    }

    [Fact]
    public void BogeyRegeneratesHalfAsFastOnceTheSoldierAttacksAndItsFallIsTheWin()
    {
        Battle b = Start(EarlyLevelScenes.Lvl1);
        BogeyTower bogey = (BogeyTower)b.gc.enemyTeam.tower;
        bogey.Damage(50f);
        Engine.RunSeconds(1f);
        float fast = bogey.actHealth - 50f;
        bogey.incredibleRegen = false;
        // This hit brings health to exactly 50, so the gain over the next second is health minus
        // 50. With incredibleRegen off, that gain must lie between 45% and 55% of fast. For
        // example, a fast of 20 allows 9 to 11.
        bogey.Damage(bogey.actHealth - 50f);
        Engine.RunSeconds(1f);
        Assert.InRange(bogey.actHealth - 50f, fast * 0.45f, fast * 0.55f);

        Kill(bogey);
        // The win appears between one and 2.5 seconds after the fall, not at once.
        Engine.RunSeconds(1f);
        Assert.Equal(0, Result(b));
        Engine.RunSeconds(1.5f);
        Assert.Equal(1, Result(b));
    }

    [Fact]
    public void Level2EnemyTowerStartsAtATenthAndItsFallIsTheWin()
    {
        Battle b = Start(EarlyLevelScenes.Lvl2);
        BaseTower tower = b.gc.enemyTeam.tower;
        Assert.Equal(tower.settings.health * 0.1f, tower.actHealth, 3);
        Kill(tower);
        Assert.Equal(1, Result(b));
    }

    [Fact]
    public void Level3WatchTowerCapturedByTheArcherOpensAllSpawners()
    {
        Battle b = Start(EarlyLevelScenes.Lvl3);
        Team me = b.gc.myTeam;
        // The first unit from slot 0 is killed, then the first enemy unit, and only then is the
        // archer spawned from slot 1. Spawner slot 2 is still disabled at that point.
        Engine.RunSeconds(0.5f);
        Kill(Spawn(b, 0));
        Engine.RunSeconds(2.5f);
        Kill(b.gc.enemyTeam.units[0]);
        Engine.RunSeconds(1f);
        UnitController archer = Spawn(b, 1);
        Engine.RunSeconds(0.5f);
        Assert.True(me.spawner.spawners[2].disabled);

        // Moving the archer to x -0.75 puts it at the watch tower. Three seconds later its
        // lockUnit is set and all five spawner slots are open.
        archer.transform.position = new Vector3(-0.75f, 0f, archer.transform.position.z);
        Engine.RunSeconds(3f);
        Assert.True(archer.lockUnit);
        for (int i = 0; i < 5; i++)
            Assert.False(me.spawner.spawners[i].disabled);
    }

    [Fact]
    public void Level4AiWaitsForTheIntroAndTheTowerFallIsTheWin()
    {
        Battle b = Start(EarlyLevelScenes.Lvl4);
        // Ten seconds with the dialog open bring no enemy units. Only after dialogNext is clicked
        // do enemy units appear.
        Engine.RunSeconds(10f);
        Assert.Empty(b.gc.enemyTeam.units);
        b.dialogNext.onClick.Invoke();
        Engine.RunSeconds(10f);
        Assert.NotEmpty(b.gc.enemyTeam.units);
        Kill(b.gc.enemyTeam.tower);
        Assert.Equal(1, Result(b));
    }

    [Fact]
    public void Level5WinShowsItsDialogBeforeTheResult()
    {
        Battle b = Start(EarlyLevelScenes.Lvl5);
        Kill(b.gc.enemyTeam.tower);
        // One step after the tower falls, the dialog is shown and there is no result yet. The
        // result appears only on the dialog's next click.
        Engine.Step();
        Assert.Equal(0, Result(b));
        Assert.True(b.ui.dialogWindow.IsShowed());
        b.dialogNext.onClick.Invoke();
        Assert.Equal(1, Result(b));
    }

    // Own units stand on the first tufts; then the orks' tower falls and the dialog is read.
    [Theory]
    [InlineData(3, 1)]
    [InlineData(2, -1)]
    public void Level6IsWonOnlyWithEnoughGrass(int tufts, int result)
    {
        Battle b = Start(EarlyLevelScenes.Lvl6);
        Lvl6Controller gc = (Lvl6Controller)b.gc;
        for (int i = 0; i < tufts; i++)
        {
            // Units come straight from the assets rather than a spawner slot, and they are locked
            // on the x of a tuft so they stay on it.
            UnitController u = b.gc.myTeam.spawner.InstSpawnLocal((UnitSettings)b.assets.sets["Weak"]);
            u.transform.position = new Vector3(gc.grasses[i].transform.position.x, 0f, u.transform.position.z);
            u.lockMovements = true;
        }
        Engine.RunSeconds(1f);
        // The counter shows the number of tufts covered out of 3. InlineData pairs 3 tufts with a
        // win and 2 tufts with a loss.
        Assert.Equal(tufts + "/3", gc.collDisp.valueText.text);
        Kill(b.gc.enemyTeam.tower);
        Engine.Step();
        Assert.Equal(0, Result(b));
        b.dialogNext.onClick.Invoke();
        Assert.Equal(result, Result(b));
    }
}
