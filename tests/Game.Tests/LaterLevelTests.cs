/*
 * Plays the later level scenes through EarlyLevelTests.Start and checks each level's own rules:
 * win and loss conditions, boss states and hazards. Unit places a unit of my team from an asset
 * key at a given x and locks it there; BattleTests uses it too. Result reads 0 until the result
 * window opens, then the window's result.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LaterLevelTests
{
    static Battle Start(Action scene)
    {
        return EarlyLevelTests.Start(scene);
    }

    internal static UnitController Unit(Battle b, string key, float x)
    {
        // The unit comes from InstSpawnLocal without spending energy or using a slot. Its z is
        // kept and its movement is locked so it stays at x.
        UnitController u = b.gc.myTeam.spawner.InstSpawnLocal((UnitSettings)b.assets.sets[key]);
        u.transform.position = new Vector3(x, 0f, u.transform.position.z);
        u.lockMovements = true;
        return u;
    }

    static int Result(Battle b)
    {
        return b.ui.winLose.gameObject.activeSelf ? b.ui.winLose.result : 0;
    }

    [Fact]
    public void BoarLevelIsWonOnlyWhenTheTowerIsDownAndTheBoarKilled()
    {
        Battle b = Start(LaterLevelScenes.Lvl7);
        b.dialogNext.onClick.Invoke();
        BossBoarCtrl boar = ((Lvl7Controller)b.gc).bossBoar;
        // The tower falling is not a win while the boar is active. After the boar is killed, the
        // result still waits for the dialog's next click.
        b.gc.enemyTeam.tower.Damage(10000f);
        Engine.RunSeconds(2f);
        Assert.True(boar.IsActive());
        Assert.Equal(0, Result(b));

        boar.Damage(10000f);
        Engine.RunSeconds(0.5f);
        Assert.Equal(0, Result(b));
        b.dialogNext.onClick.Invoke();
        Assert.Equal(1, Result(b));
    }

    [Fact]
    public void EscortLevelIsLostWhenTheWizardDies()
    {
        Battle b = Start(LaterLevelScenes.Lvl12);
        b.dialogNext.onClick.Invoke();
        Engine.RunSeconds(1f);
        UnitController wizard = b.gc.myTeam.units.Find(u => u is Lvl12Wizard);
        Assert.Equal(0, Result(b));
        // Killing the wizard shows a loss one step later.
        wizard.Damage(10000f);
        Engine.Step();
        Assert.Equal(-1, Result(b));

        // the level's sequence goes on after a restart: the new wizard's jump brings the next dialog
        Engine.RunSeconds(0.5f);
        b.restart.onClick.Invoke();
        b.dialogNext.onClick.Invoke();
        Engine.RunSeconds(1f);
        wizard = b.gc.myTeam.units.Find(u => u is Lvl12Wizard);
        // Placing the new wizard on the centre of the jump sensor's collider triggers the jump.
        wizard.transform.position = ((Lvl12Controller)b.gc).wizardJumpSensor.coll.bounds.center;
        Engine.RunSeconds(0.5f);
        Assert.True(b.ui.dialogWindow.IsShowed());
    }

    // The units walk onto the first items; then the orks' tower falls.
    static int ItemsLevelResult(int items)
    {
        // Each call starts the level afresh, so the two calls in ItemsLevelNeedsThreeItemsToWin
        // share no state.
        Battle b = Start(LaterLevelScenes.Lvl11);
        Lvl11Controller gc = (Lvl11Controller)b.gc;
        for (int i = 0; i < items; i++)
            Unit(b, "Weak", gc.Collectables[i].transform.position.x);
        Engine.RunSeconds(1f);
        Assert.Equal(items + "/3", gc.collDisp.valueText.text);
        b.gc.enemyTeam.tower.Damage(10000f);
        Engine.Step();
        // A dialog may come before the result. It is clicked through only when shown, so either
        // outcome ends with the window read.
        if (b.ui.dialogWindow.IsShowed())
            b.dialogNext.onClick.Invoke();
        return Result(b);
    }

    [Fact]
    public void ItemsLevelNeedsThreeItemsToWin()
    {
        Assert.Equal(-1, ItemsLevelResult(2));
        Assert.Equal(1, ItemsLevelResult(3));
    }

    [Fact]
    public void BigOrkTakesItsSecondStateThenItsThirdAsItsTowerFalls()
    {
        Battle b = Start(LaterLevelScenes.Lvl20);
        // stateNum is private, so the test reads it through reflection, and renaming the field
        // breaks the test.
        FieldInfo state = typeof(BossBigCtrl).GetField("stateNum", BindingFlags.Instance | BindingFlags.NonPublic);
        BossBigCtrl big = ((Lvl20Controller)b.gc).bossBig;
        BaseTower tower = b.gc.enemyTeam.tower;
        Engine.RunSeconds(0.5f);
        Assert.Equal(0, state.GetValue(big));
        // Health is set directly rather than through Damage. At 70% of the maximum the boss
        // reaches state 1, and at 45% state 2, each after one second.
        tower.actHealth = tower.settings.health * 0.7f;
        Engine.RunSeconds(1f);
        Assert.Equal(1, state.GetValue(big));
        tower.actHealth = tower.settings.health * 0.45f;
        Engine.RunSeconds(1f);
        Assert.Equal(2, state.GetValue(big));
    }

    [Fact]
    public void LavaBurnsOnlyTheUnitStandingInIt()
    {
        Battle b = Start(LaterLevelScenes.Lvl19);
        // Both units are locked, at x 3 and x 6. After 3.5 seconds only the unit at 3 is hurt, so
        // the lava covers 3 but not 6.
        UnitController inLava = Unit(b, "Weak", 3f), beside = Unit(b, "Weak", 6f);
        Engine.RunSeconds(3.5f);
        Assert.True(inLava.actHealth < inLava.settings.health);
        Assert.Equal(beside.settings.health, beside.actHealth);
    }
}
