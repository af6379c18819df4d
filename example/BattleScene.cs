// The battle scene, built in code as the Unity scene holds it: the field (ground, an island with a watch tower,
// two tower places), the level objects, pools, camera and input, the coin collectors, the UI that the game calls
// and the GameController with its AIs. Common() builds what every battle scene shares; level scenes reuse it with
// their own controller.
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Assets;

// The handles a scene (and the player's actions) need.
public class Battle
{
    public Assets assets;
    public BaseGameController gc;
    public LvlObjs lvlObjs;
    public InGameUI ui;
    public CameraController cam;
    public PointerEvents field;
    public UserGameInput input;
    public MegaPool pool;
    public CoinsCollector[] coins = new CoinsCollector[2];
    public Sensor[] jumpSensors;
    public Button ready, pause, resume, restart, quit, next, catapult, dialogNext;
    public Button[] spawn = new Button[5];
}

public static class BattleScene
{
    // The example's options: the AI of each side ("general", "random" or null) and the armies (tower key first).
    public static string ai0, ai1 = "general";
    /// <summary>
    /// Element 0 is the tower key and the rest are unit keys, both passed to Make; Program may
    /// replace either array before the scene loads.
    /// </summary>
    public static string[] army0 = { "Tower", "Weak", "Soldier", "Archer", "Giant", "Druid" };
    public static string[] army1 = { "OrkTower", "OrkWeak", "OrkSoldier", "OrkArcher", "OrkGiant", "Shaman" };
    /// <summary>
    /// Common sets this when it starts building, and the player's actions and the status lines read
    /// it.
    /// </summary>
    public static Battle current;

    public static void Build()
    {
        Build(ai0, ai1);
    }

    public static Battle Build(string playerAI, string enemyAI)
    {
        // The controller is created first so that Common can store it in the Battle and set its
        // fields; level scenes pass their own controller to Common instead.
        GameController gc = new GameObject("GameController").AddComponent<GameController>();
        Battle b = Common(gc, army0, army1);
        // Runs after Common because it needs the coin collectors and assets that Common fills. The
        // ais array holds the player's AI at index 0 and the enemy's at index 1, and either may be
        // null. lvlArmies takes the first army of each side's assets.
        Set(gc, "ais", new[] { Ai(playerAI, b, 0), Ai(enemyAI, b, 1) }, "coinsCollectors", b.coins, "coinsSet", b.assets.coins,
            "lvlEnemy", b.assets.enemy, "lvlArmies", new[] { b.assets.player.armies[0], b.assets.enemy.armies[0] });
        return b;
    }

    public static Battle Common(BaseGameController gc, string[] armyOfPlayer, string[] armyOfEnemy)
    {
        Battle b = new Battle();
        // Assigned before anything is built, so current points at the newest battle even while it
        // is still being built.
        current = b;
        b.gc = gc;
        Assets a = b.assets = Make(armyOfPlayer, armyOfEnemy);

        Box(Go("Ground", null), 40f, 1f, 0f, -0.5f, false).gameObject.layer = Ground;
        Box(Go("Island", null), 3.2f, 0.7f, 0f, 0.35f, false).gameObject.layer = Ground;
        LvlObjs lo = b.lvlObjs = Go("LvlObjs", null).AddComponent<LvlObjs>();
        lo.towerPlaces = new[] { Go("TowerPlace0", lo.transform, -11f).transform, Go("TowerPlace1", lo.transform, 11f).transform };
        // The negative x scale mirrors the right-hand tower place, so the enemy's side is the
        // mirror image of the player's.
        lo.towerPlaces[1].localScale = new Vector3(-1f, 1f, 1f);
        lo.spawners = new UnitSpawner[2];
        for (int t = 0; t < 2; t++)
        {
            UnitSpawner sp = lo.spawners[t] = Go("Spawner" + t, lo.transform).AddComponent<UnitSpawner>();
            // Both spawners share the units pool, the gameOver and pause values and allArmy. Each
            // spawner has its own key, S0 or S1, and its own army holder.
            Set(sp, "spawnerKey", "S" + t, "unitsPool", a.units, "gameOver", a.gameOver, "paused", a.pauseGame,
                "armyHolder", Go("Army" + t, sp.transform).transform, "allArmy", a.allArmy);
        }
        lo.unitsPool = Go("UnitsPool", lo.transform).AddComponent<MegaPool>();
        // The same pool set that the spawners receive, so the units they spawn come from this
        // pool.
        lo.unitsPool.poolSet = a.units;
        GameObject wt = Go("WatchTower", lo.transform, 0f, 0.7f);
        wt.layer = Neutral;
        WatchTowerCtrl w = wt.AddComponent<WatchTowerCtrl>();
        // The unit place sits at the top of the 2.2-high body, and the health bar sits above it at
        // 2.8.
        Set(w, "netId", "W0", "bodyCollider", Box(wt, 0.8f, 2.2f, 0f, 1.1f, false), "unitPlace", Go("UnitPlace", wt.transform, 0f, 2.2f).transform,
            "healthPos", new Vector2(0f, 2.8f), "health", 100);
        lo.watchTowers = new[] { w };
        IslandSensors isl = Go("IslandSensors", lo.transform).AddComponent<IslandSensors>();
        isl.onGround = Sens(isl.transform, "OnGround", 0f, 1.2f, 3.2f, 1f);
        isl.jumpLeft = Sens(isl.transform, "JumpLeft", -2.2f, 0.5f, 1.2f, 1f);
        isl.jumpRight = Sens(isl.transform, "JumpRight", 2.2f, 0.5f, 1.2f, 1f);
        lo.islandSens = new[] { isl };
        // The two jump sensors sit at x -2.2 and 2.2 on either side of the island; Ai hands a copy
        // of this list to a RandomAI.
        b.jumpSensors = new[] { isl.jumpLeft, isl.jumpRight };

        b.pool = Go("Pool", null).AddComponent<MegaPool>();
        // A separate pool holds projectiles, explosions, coins and taps: the input's tapPool and
        // the coin collectors' coinsPool use this same set. Actions finds its "Explosion_holder"
        // and the projectile holders under this pool's transform.
        b.pool.poolSet = a.pool;
        Go("HealthBars", null).AddComponent<HealthBarsCtrl>().barPrefab = a.healthBar;
        SoundCloud sc = Go("SoundCloud", null).AddComponent<SoundCloud>();
        sc.music = sc.gameObject.AddComponent<AudioSource>();
        sc.music.loop = true;
        Go("SceneLoader", null).AddComponent<SceneLoader>();

        Camera cam = Go("Main Camera", null).AddComponent<Camera>();
        // The tag lets Camera.main find this camera; the status line reads Camera.main for the
        // camera's position and size.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        Transform target = Go("CamTarget", null).transform;
        CinemachineVirtualCamera vcam = Go("CM vcam", null).AddComponent<CinemachineVirtualCamera>();
        vcam.Follow = target;
        vcam.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
        CameraSizer sizer = vcam.gameObject.AddComponent<CameraSizer>();
        sizer.camCM = vcam;
        b.field = Go("Field", null).AddComponent<PointerEvents>();
        // Actions converts world points to screen points with this camera, so taps and drags land
        // where the field expects them.
        b.field.eventCamera = cam;
        b.cam = Go("CameraController", null).AddComponent<CameraController>();
        // The camera zooms between sizes 5 and 7 and checks for units on both unit layers within a
        // radius of 3.
        Set(b.cam, "cam", cam, "pointerEvents", b.field, "camCM", vcam, "camFixer", sizer, "camTarget", target, "unitsLayers", Mask(Units0, Units1),
            "unitsCheckRadius", 3, "moveSpeed", 15, "shakeMaxDist", 20, "shakeKoef", 0.1f, "shakeForceCurve", a.shakeCurve,
            "resizeUpSpeed", 2, "resizeDownSpeed", 2, "minCamSize", 5, "maxCamSize", 7, "camMoveKoef", 18);
        b.input = Go("Input", null).AddComponent<UserGameInput>();
        // The input listens to the same field object as the camera controller, so a single pointer
        // event reaches both.
        Set(b.input, "tapPool", a.pool, "pointerEvents", b.field, "jumpRadius", 1.5f);
        foreach (GameObject t in a.towers)
            t.GetComponentInChildren<CatapultLauncher>(true).camCtrl = b.cam;

        for (int t = 0; t < 2; t++)
        {
            // The collectors sit at x -5 and 5. Each trigger is a rectangle 6 wide and 0.7 high,
            // so at y 0.65 collector 0 spans x -8 to -2 and y 0.3 to 1.0.
            GameObject cg = Go("Coins" + t, null, t == 0 ? -5f : 5f, 0.65f);
            cg.layer = Sensors;
            PolygonCollider2D place = cg.AddComponent<PolygonCollider2D>();
            place.points = new[] { new Vector2(-3f, -0.35f), new Vector2(3f, -0.35f), new Vector2(3f, 0.35f), new Vector2(-3f, 0.35f) };
            place.isTrigger = true;
            b.coins[t] = cg.AddComponent<CoinsCollector>();
            Set(b.coins[t], "netId", "Coins" + t, "coinsPool", a.pool, "spawnPlace", place);
        }

        // Must come after the camera controller exists, because the UI's camCtrl is set from
        // b.cam.
        UI(b);
        // The controller's fields are set last, once the level objects and the UI are in place.
        Set(gc, "lvlObjs", lo, "gameInfo", a.gameInfo, "localPlayer", a.player, "battleMusic", a.music, "playerColors", a.colors,
            "flagsPictures", a.flags, "allArmy", a.allArmy, "gameOver", a.gameOver, "pauseGame", a.pauseGame, "teamSets", a.teams);
        return b;
    }

    // The canvas: brief, wait, win/lose and dialog windows, tower health, the spawner with its battery and slots,
    // the catapult button and the menu buttons, each wired to the method a Unity button would call.
    static void UI(Battle b)
    {
        BaseGameController gc = b.gc;
        InGameUI ui = b.ui = Go("UI", null).AddComponent<InGameUI>();
        Transform root = ui.transform;
        BriefWindow brief = Go("Brief", root).AddComponent<BriefWindow>();
        b.ready = Btn(Go("Ready", brief.transform), gc.ReadyToStart);
        GameObject wait = Go("Wait", root);
        // The wait panel and the win/lose window start hidden; Actions.Frame prints the result
        // when the win/lose window becomes active.
        wait.SetActive(false);
        WinLoseWindow wl = Go("WinLose", root).AddComponent<WinLoseWindow>();
        b.next = Btn(Go("Next", wl.transform), gc.NextLevel);
        Set(wl, "winPanel", Go("Win", wl.transform), "losePanel", Go("Lose", wl.transform), "coinsText", Txt(wl.transform, "Coins"), "nextLvlBut", b.next);
        wl.gameObject.SetActive(false);
        DialogWindow dw = Go("Dialog", root).AddComponent<DialogWindow>();
        Set(dw, "speakerText", Txt(dw.transform, "Speaker"), "dialogText", Txt(dw.transform, "Text"));
        b.dialogNext = Btn(Go("Next", dw.transform), dw.ShowDialogNext);
        dw.gameObject.SetActive(false);
        PlayerTowerUI[] towerUis = new PlayerTowerUI[2];
        for (int t = 0; t < 2; t++)
        {
            towerUis[t] = Go("TowerUI" + t, root).AddComponent<PlayerTowerUI>();
            Set(towerUis[t], "nameText", Txt(towerUis[t].transform, "Name"), "healthFill", Img(towerUis[t].transform, "Health"));
        }
        UnitSpawnerUI su = Go("Spawner", root).AddComponent<UnitSpawnerUI>();
        su.battery = Go("Battery", su.transform).AddComponent<EnergyBattery>();
        Set(su.battery, "fill", Img(su.battery.transform, "Fill"), "valueText", Txt(su.battery.transform, "Value"));
        su.spawnerUIs = new UnitSpawnButUI[5];
        for (int i = 0; i < 5; i++)
        {
            UnitSpawnButUI slot = su.spawnerUIs[i] = Go("Slot" + i, su.transform).AddComponent<UnitSpawnButUI>();
            Set(slot, "cooldownFill", Img(slot.transform, "Cooldown"), "priceText", Txt(slot.transform, "Price"));
            // Each slot's button sits on the slot's own object and calls slot.OnClick, and
            // b.spawn[i] matches spawnerUIs[i], so "spawn 2" clicks the third slot.
            b.spawn[i] = Btn(slot.gameObject, slot.OnClick);
        }
        CatapultBut cb = Go("CatapultBut", root).AddComponent<CatapultBut>();
        cb.cooldownFill = Img(cb.transform, "Cooldown");
        b.catapult = Btn(cb.gameObject, cb.OnClick);
        Transform menu = Go("Menu", root).transform;
        // Pause and resume both call the same vote method, with true for pause and false for
        // resume.
        b.pause = Btn(Go("Pause", menu), () => gc.VoteToPauseGame(true));
        b.resume = Btn(Go("Resume", menu), () => gc.VoteToPauseGame(false));
        b.restart = Btn(Go("Restart", menu), gc.VoteToRestart);
        b.quit = Btn(Go("Quit", menu), gc.Quit);
        Set(ui, "winLose", wl, "briefWindow", brief, "wait", wait, "dialogWindow", dw, "camCtrl", b.cam, "towerUis", towerUis,
            "unitSpawnerUi", su, "catapultBut", cb);
    }

    public static BaseAI Ai(string kind, Battle b, int team)
    {
        // Null gives no AI, "random" gives a RandomAI, and any other string gives a GeneralAI.
        // Both kinds share the catapult settings.
        if (kind == null)
            return null;
        GameObject go = Go("AI" + team, null);
        object[] catapult = { "catapultScoreThreshold", 20, "catapultKillKoef", 0.5f, "catapultRangeKoef", 0.3f, "highObstacleSize", 0.5f };
        if (kind == "random")
        {
            RandomAI r = go.AddComponent<RandomAI>();
            Set(r, catapult);
            Set(r, "jumpSensor", new List<Sensor>(b.jumpSensors));
            return r;
        }
        GeneralAI g = go.AddComponent<GeneralAI>();
        Set(g, catapult);
        // Every weight is 1 except tankPower, at 0.05, and priceKoef, at 2.
        Set(g, "koefs", new GeneralAI.UnitDecidedParam { speed = 1, tankPower = 0.05f, armor = 1, avgDamage = 1, dps = 1, hps = 1, range = 1,
            canJump = 1, fly = 1, spawnerNKoef = 1, priceKoef = 2 });
        return g;
    }

    static Button Btn(GameObject go, UnityAction call)
    {
        Button b = go.AddComponent<Button>();
        // The handler becomes the button's onClick listener, which runs when Actions calls the
        // button's OnPointerClick.
        b.onClick.AddListener(call);
        return b;
    }

    static Image Img(Transform parent, string name)
    {
        return Go(name, parent).AddComponent<Image>();
    }

    static TMP_Text Txt(Transform parent, string name)
    {
        return Go(name, parent).AddComponent<TextMeshProUGUI>();
    }
}
