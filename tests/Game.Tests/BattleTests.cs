/*
 * Plays the battle scene through the game's own classes, with simulated time. Start resets the
 * global engine, fixes the random seed, points PlayerPrefs at a new temporary file, builds the
 * scene and steps it once. Each test then clicks buttons, places units and advances time with
 * Engine.Step or Engine.RunSeconds before it checks the state. Units reach the field in two ways.
 * Unit spawns through a team's spawner slot after filling its energy. LaterLevelTests.Unit takes a
 * unit straight from the assets and locks it in place. The engine state is global, so each test
 * must call Start before it touches anything.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The battle scene as the example builds it, played through the game's own classes.
public class BattleTests
{
    static Battle Start()
    {
        // Reset clears the global state left by the previous test, and the fixed seed makes the
        // scene's random choices repeat from run to run.
        Engine.Reset();
        Random.InitState(1);
        // A new file name for each call keeps the saved data of one test out of the next.
        PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "BattleTests-" + System.Guid.NewGuid() + ".txt");
        Battle b = null;
        // Engine.Build takes an action with no result, so the lambda captures the battle that
        // BattleScene.Build returns.
        Engine.Build(() => b = BattleScene.Build(null, null));
        // One Step lets the newly built scene run once before the test reads it.
        Engine.Step();
        return b;
    }

    static void Click(UnityEngine.UI.Button button)
    {
        // Calls the button's click handler directly, as the event system would for a tap, so no
        // input handling is involved.
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // Spawns the unit of the army slot for the team and puts it at x on the ground.
    static UnitController Unit(Team team, int slot, float x)
    {
        // The energy is filled to the team's maximum, so a lack of energy can't make Spawn return
        // false here. The Assert fails the test if Spawn refuses anyway.
        team.energy = team.actMaxEnergy;
        Assert.True(team.spawner.spawners[slot].Spawn(team.army[slot]));
        // The unit just spawned is read as the last entry of team.units.
        UnitController u = team.units[team.units.Count - 1];
        // The position is overwritten so that the test chooses where units meet. Y and z become
        // zero.
        u.transform.position = new Vector3(x, 0f, 0f);
        return u;
    }

    [Fact]
    public void BattleStartsPausedAndReadyStartsIt()
    {
        Battle b = Start();
        // Before ready, timeScale is zero. Two seconds of running then change neither Time.time
        // nor the energy.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(b.ui.briefWindow.gameObject.activeSelf);
        float time = Time.time, energy = b.gc.myTeam.energy;
        Engine.RunSeconds(2);
        Assert.Equal(time, Time.time);
        Assert.Equal(energy, b.gc.myTeam.energy);

        Click(b.ready);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(b.ui.briefWindow.gameObject.activeSelf);
        Engine.RunSeconds(2);
        Assert.True(b.gc.myTeam.energy > 9f);
        // in a local battle both teams' coins appear
        Engine.RunSeconds(6);
        Assert.True(b.coins[0].spawnNum > 0);
        Assert.True(b.coins[1].spawnNum > 0);
    }

    [Fact]
    public void SpawnSpendsEnergyAndIsRefusedWhenShort()
    {
        Battle b = Start();
        Click(b.ready);
        Team me = b.gc.myTeam;
        // With 30 energy, slot 0 takes 10 (30 to 20). Slot 3 is then refused with 20 left, the
        // energy is untouched, and declineCount on the battery records the refusal.
        me.energy = 30;
        Click(b.spawn[0]);
        Assert.Single(me.units);
        Assert.Equal(20f, me.energy);
        Assert.Equal(0, b.ui.unitSpawnerUi.battery.declineCount);

        Click(b.spawn[3]);
        Assert.Single(me.units);
        Assert.Equal(20f, me.energy);
        Assert.Equal(1, b.ui.unitSpawnerUi.battery.declineCount);

        // After one step the cooldown fill of slot 0 is nearly full, and a click during the
        // cooldown spawns nothing. After 2.1 seconds the fill is zero and the next click spawns a
        // second unit.
        Engine.Step();
        Assert.True(b.ui.unitSpawnerUi.spawnerUIs[0].cooldownFill.fillAmount > 0.9f);
        Click(b.spawn[0]);
        Assert.Single(me.units);
        Engine.RunSeconds(2.1f);
        Assert.Equal(0f, b.ui.unitSpawnerUi.spawnerUIs[0].cooldownFill.fillAmount);
        Click(b.spawn[0]);
        Assert.Equal(2, me.units.Count);
    }

    [Fact]
    public void TwoOpposingUnitsMeetAndOneKillsTheOther()
    {
        Battle b = Start();
        Click(b.ready);
        // My soldier (slot 1) at -7 and the enemy ork (slot 0) at -4 can move freely. After 30
        // seconds the soldier is hurt but alive, and the ork is inactive and gone from its team's
        // list.
        UnitController soldier = Unit(b.gc.myTeam, 1, -7f);
        UnitController ork = Unit(b.gc.enemyTeam, 0, -4f);
        Engine.RunSeconds(30);
        Assert.True(soldier.actHealth < soldier.settings.health);
        Assert.Single(b.gc.myTeam.units);
        Assert.Empty(b.gc.enemyTeam.units);
        Assert.False(ork.gameObject.activeSelf);
    }

    [Fact]
    public void DragonAttacksTheNearestOfTheUnitsInItsRange()
    {
        Battle b = Start();
        Click(b.ready);
        // The dragon stands at x 0 and height 3, locked in place. The three weak units stand at
        // -1, -2.5 and -4, from x = -1 - 1.5·i.
        UnitController dragon = b.gc.enemyTeam.spawner.InstSpawnLocal((UnitSettings)b.assets.sets["Dragon"]);
        dragon.transform.position = new Vector3(0f, 3f, 0f);
        dragon.lockMovements = true;
        UnitController[] units = new UnitController[3];
        for (int i = 0; i < units.Length; i++)
            units[i] = LaterLevelTests.Unit(b, "Weak", -1f - 1.5f * i);
        // After five seconds the two units nearest the dragon are hurt, while the one at -4 and my
        // tower keep full health.
        Engine.RunSeconds(5);
        Assert.True(units[0].actHealth < units[0].settings.health);
        Assert.True(units[1].actHealth < units[1].settings.health);
        Assert.Equal(units[2].settings.health, units[2].actHealth);
        Assert.Equal(b.gc.myTeam.tower.settings.health, b.gc.myTeam.tower.actHealth);
    }

    [Fact]
    public void DruidPlaysItsHealingWhenItHealsAnAlly()
    {
        Battle b = Start();
        Click(b.ready);
        UnitController druid = Unit(b.gc.myTeam, 4, -7f), soldier = Unit(b.gc.myTeam, 1, -5f);
        druid.lockMovements = soldier.lockMovements = true;
        // A chained assignment sets the soldier to half its health and keeps that value in health
        // for the later comparison.
        float health = soldier.actHealth = soldier.settings.health / 2;
        bool healing = false;
        // Steps up to 200 frames until the druid's animator plays the HealAtack clip. The cap ends
        // the loop if the clip never plays, and the Assert then fails.
        for (int i = 0; i < 200 && !healing; i++)
        {
            Engine.Step();
            healing = druid.unitAnim.animator.currentClipName == "HealAtack";
        }
        Assert.True(healing);
        Engine.RunSeconds(2);
        Assert.True(soldier.actHealth > health);
    }

    [Fact]
    public void DestroyedTowerEndsTheGameWithTheResultForEachSide()
    {
        Battle b = Start();
        Click(b.ready);
        // A single hit of 1000 ends the game at once, and result 1 marks a win for my side.
        b.gc.enemyTeam.tower.Damage(1000);
        Assert.True(b.gc.gameOver.value);
        Assert.True(b.ui.winLose.gameObject.activeSelf);
        Assert.Equal(1, b.ui.winLose.result);

        // Restart clears gameOver, hides the window and refills the enemy tower. My tower then
        // falling gives -1, and the window reports the 12 coins my team had collected.
        Click(b.restart);
        Assert.False(b.gc.gameOver.value);
        Assert.False(b.ui.winLose.gameObject.activeSelf);
        Assert.Equal(b.gc.enemyTeam.tower.settings.health, b.gc.enemyTeam.tower.actHealth);
        b.gc.myTeam.collectedCoinsValue = 12;
        b.gc.myTeam.tower.Damage(1000);
        Assert.Equal(-1, b.ui.winLose.result);
        Assert.Equal(12, b.ui.winLose.coins);
    }

    [Fact]
    public void CoinTouchedByAUnitIsCreditedToItsTeam()
    {
        Battle b = Start();
        Click(b.ready);
        // With the spawner stopped, only the placed coin worth 7 at (-6, 0.5) is on the field. An
        // enemy ork placed at -5 collects it within two seconds.
        b.coins[0].StopSpawner();
        b.coins[0].SpawnCoinToPlace(0, 7, new Vector2(-6f, 0.5f));
        Unit(b.gc.enemyTeam, 0, -5f);
        Engine.RunSeconds(2);
        Assert.Equal(7, b.gc.enemyTeam.collectedCoinsValue);
        Assert.Equal(0, b.gc.myTeam.collectedCoinsValue);
        Engine.RunSeconds(8);
        Assert.Equal("1", b.gc.enemyTeam.tower.coinCountSign.text);
    }

    [Fact]
    public void CatapultExplosionDamagesWithinItsRadiusOnly()
    {
        Battle b = Start();
        Click(b.ready);
        Catapult cat = b.gc.myTeam.tower.catapult;
        // Waiting one cooldown plus half a second lets the catapult load a payload before the
        // shot.
        Engine.RunSeconds(cat.cooldown + 0.5f);
        Assert.NotNull(cat.payload);
        // Near (enemy slot 1) stands on the target point at -5, and far (slot 0) stands 3.5 away
        // at -8.5. Only near is hurt, so the blast reaches less than 3.5, and the enemy tower is
        // untouched.
        UnitController near = Unit(b.gc.enemyTeam, 1, -5f), far = Unit(b.gc.enemyTeam, 0, -8.5f);
        near.lockMovements = far.lockMovements = true;
        cat.Launch(new Vector2(-5f, 0f));
        Engine.RunSeconds(3);
        Assert.Null(cat.payload);
        Assert.True(near.actHealth < near.settings.health);
        Assert.Equal(far.settings.health, far.actHealth);
        Assert.Equal(b.gc.enemyTeam.tower.settings.health, b.gc.enemyTeam.tower.actHealth);

        // a cooldown shorter than the flight: the shot still explodes, then the catapult loads again
        cat.cooldown = 0.5f;
        Engine.RunSeconds(cat.actCooldown + 0.5f);
        // Near's health after the first blast is kept so that the second blast is measured on its
        // own.
        float health = near.actHealth;
        cat.Launch(new Vector2(-5f, 0f));
        Engine.RunSeconds(3);
        Assert.True(near.actHealth < health);
        Assert.NotNull(cat.payload);
    }
}
