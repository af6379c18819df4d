// The level scenes "Lvl7", "Lvl8" and "Lvl10".."Lvl20" (there is no level 9): each is the battle scene run by the
// level's controller (EarlyLevelScenes.Level) plus the level's own objects and assets: the bosses and their settings,
// the shaman's eyes, the escort wizard with its place and jump sensor, the dragon, posters, collectibles and the
// lava of level 19. Bosses, eyes, the dragon, the wizard, collectibles and lava burns print as they happen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnitAnimation;
using UnityEngine;
using UnityEngine.UI;
using static Assets;

/// <summary>
/// Registers the level scenes from "Lvl7" on. Each is built on EarlyLevelScenes.Level, with event
/// printing added.
/// </summary>
public static class LaterLevelScenes
{
    /// <summary>
    /// The tower plus five units fill exactly the five slots that Army makes.
    /// </summary>
    static readonly string[] humans = { "Tower", "Weak", "Soldier", "Archer", "Giant", "Druid" };
    /// <summary>
    /// The enemy used when a level names none.
    /// </summary>
    static readonly string[] orks = { "OrkTower", "OrkWeak", "OrkSoldier" };

    public static void Register()
    {
        Engine.RegisterScene("Lvl7", Lvl7);
        Engine.RegisterScene("Lvl8", Lvl8);
        Engine.RegisterScene("Lvl10", () => Level<Lvl10Controller>("Lvl10", "OrkTower", "OrkWeak", "OrkSoldier", "WizardFire"));
        Engine.RegisterScene("Lvl11", Lvl11);
        Engine.RegisterScene("Lvl12", Lvl12);
        Engine.RegisterScene("Lvl13", () => Level<Lvl13Controller>("Lvl13", "OrkTower", "OrkWeak", "OrkSoldier", "Shaman"));
        Engine.RegisterScene("Lvl14", Lvl14);
        Engine.RegisterScene("Lvl15", Lvl15);
        Engine.RegisterScene("Lvl16", Lvl16);
        Engine.RegisterScene("Lvl17", () => Level<Lvl17Controller>("Lvl17", "OrkTower", "OrkWeak", "OrkSoldier", "OrkArcher"));
        Engine.RegisterScene("Lvl18", () => Level<Lvl18Controller>("Lvl18", "OrkTower", "OrkWeak", "OrkSoldier", "OrkGiant"));
        Engine.RegisterScene("Lvl19", Lvl19);
        Engine.RegisterScene("Lvl20", Lvl20);
    }

    // The level's battle with the enemy's general AI and the printer of the level's events.
    static Battle Level<T>(string name, params string[] enemy) where T : BaseGameController
    {
        // With no enemy keys given, the ork tower, weak and soldier are used.
        Battle b = EarlyLevelScenes.Level<T>(name, humans, enemy.Length > 0 ? enemy : orks);
        Set(b.gc, "ai", EarlyLevelScenes.Ai(b));
        // This must be added before Boss and Poster, which look it up on the controller.
        b.gc.gameObject.AddComponent<LevelEvents>();
        return b;
    }

    static object[] Stats(float hp, float dmin, float dmax, float rate, float speed, float armor, params object[] more)
    {
        // Name and value pairs: every unit is free, builds instantly and never dodges. For
        // example, Stats(300, 15, 25, 1.5f, 2f, 3) is 300 health, 15-25 damage, rate 1.5, speed 2
        // and armor 3.
        List<object> l = new List<object> { "price", 0, "buildTime", 0, "health", hp, "atackDamageMin", dmin, "atackDamageMax", dmax,
            "atackRate", rate, "moveSpeed", speed, "armor", armor, "avoidence", 0 };
        l.AddRange(more);
        return l.ToArray();
    }

    // A boss is a scene object that sleeps on a layer nobody hits and wakes on the enemy's units layer; it starts
    // behind the enemy tower (spawnOffset is in the tower's mirrored space) unless the level says otherwise.
    static T Boss<T>(Battle b, string key, Type set, Type anim, float w, float h, string clips, object[] stats, object[] fields, object[] animFields = null) where T : UnitController
    {
        T c = (T)b.assets.Unit("Orks", key, set, typeof(T), anim, w, h, clips, null, stats, new object[] { "deinitLayer", Dead, "initLayer", Units1,
            "spawnOffset", new Vector2(-1.8f, 0f) }, animFields);
        // The level's fields are applied after the defaults, so a spawnOffset here replaces (-1.8,
        // 0).
        Set(c, fields);
        Set(c.unitAnim, "totemPool", b.assets.pool);
        // The boss is moved out of its parent to the top of the scene.
        c.transform.SetParent(null);
        b.gc.GetComponent<LevelEvents>().boss = c;
        return c;
    }

    static Collider2D Area(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject go = Go(name, parent);
        go.layer = Sensors;
        // A trigger box on the sensor layer, centred at (x, y) from the parent.
        return Box(go, w, h, x, y, true);
    }

    // A full-screen poster with its speaker, line and "next" button (clicked by dialog-next while it shows).
    static T Poster<T>(Battle b, string name) where T : PosterDialog
    {
        T p = Go(name, b.ui.transform).AddComponent<T>();
        Set(p, "speakerText", Txt(p.transform, "Speaker"), "dialogText", Txt(p.transform, "Text"));
        p.gameObject.AddComponent<Image>().sprite = new Sprite(name);
        Button next = Go("Next", p.transform).AddComponent<Button>();
        next.onClick.AddListener(p.ShowNext);
        p.gameObject.SetActive(false);
        // Registered so LevelEvents points dialog-next at this button while it is active.
        b.gc.GetComponent<LevelEvents>().posters.Add(next);
        return p;
    }

    static TMP_Text Txt(Transform parent, string name)
    {
        return Go(name, parent).AddComponent<TextMeshProUGUI>();
    }

    // The boar sleeps behind the ork tower; the sensor over the field tells it that it has come out.
    public static void Lvl7()
    {
        Battle b = Level<Lvl7Controller>("Lvl7");
        Sensor field = Sens(null, "LvlOnGround", 0f, 1f, 20f, 2f);
        // The sensor counts only the enemy units layer, the one a boss wakes on.
        field.SetMask(1 << Units1);
        BossBoarCtrl boar = Boss<BossBoarCtrl>(b, "BossBoar", typeof(OrkGiantUnitSettings), typeof(BossBoarAnim), 1.6f, 1.4f,
            "Atack:HitSound,Hit|EnableBoss:Landing_on_Boar", Stats(300, 15, 25, 1.5f, 2f, 3), new object[] { "lvlOnGroundSensor", field });
        Set(b.gc, "bossSet", b.assets.sets["BossBoar"], "bossBoar", boar);
    }

    public static void Lvl8()
    {
        Battle b = Level<Lvl8Controller>("Lvl8", "OrkTower", "OrkWeak", "OrkSoldier", "OrkArcher");
        Set(b.gc, "poster", Poster<PosterDialog>(b, "PosterLvl8"));
    }

    // Four items on the field, the counter and the poster with the snail, the mushroom and the professor.
    public static void Lvl11()
    {
        Battle b = Level<Lvl11Controller>("Lvl11");
        float[] places = { -7f, -4f, 4f, 7f };
        GrassCollectCtrl[] items = new GrassCollectCtrl[places.Length];
        for (int i = 0; i < places.Length; i++)
        {
            GameObject g = Go("Item", Go("ItemPlace" + i, null, places[i], 0.3f).transform);
            g.layer = Coins;
            Box(g, 0.5f, 0.5f, 0f, 0f, true);
            items[i] = g.AddComponent<GrassCollectCtrl>();
            Set(items[i], "flySpeed", 8, "flyAcc", 12, "stopDistKoef", 1, "rotSpeed", 6, "flyDecT", 4,
                "flyParts", Ps(g.transform, "FlyParts", 1f, true), "burstParts", Ps(g.transform, "Burst", 0.4f, false),
                "sounds", So<SoundPreset>("ItemSounds", "clips", new[] { new AudioClip("ItemAppear", 0.3f), new AudioClip("ItemFly", 0.5f) }));
        }
        CollectableDisp disp = Go("ItemCounter", b.ui.transform).AddComponent<CollectableDisp>();
        disp.valueText = Txt(disp.transform, "Value");
        PosterLvl11 poster = Poster<PosterLvl11>(b, "PosterLvl11");
        foreach (string n in new[] { "mushroom", "snail", "professor" })
        {
            GameObject pic = Go(n, poster.transform);
            pic.AddComponent<Image>().sprite = new Sprite(n);
            Set(poster, n, pic);
        }
        // Three of the four items are needed to win.
        Set(b.gc, "poster", poster, "collectablesToWin", 3, "Collectables", items, "collDisp", disp);
        // Lets LevelEvents print the counter.
        b.gc.GetComponent<LevelEvents>().items = disp;
    }

    // The wizard starts on the orks' side and walks to the player's tower; the sensor before the island makes it
    // jump up to the watch tower.
    public static void Lvl12()
    {
        Battle b = Level<Lvl12Controller>("Lvl12");
        b.assets.Unit("Humans", "Lvl12Wizard", typeof(WizardAirUnitSettings), typeof(Lvl12Wizard), typeof(WizardAirUnitAnim), 0.6f, 1.1f,
            "Atack:HitSound,Hit|RangeAtack:CastSound,LaunchProjectile", null, Stats(300, 2, 4, 1, 1.2f, 2, "magicDamageMin", 8, "magicDamageMax", 12,
            "magicAtackRate", 2.5f, "atackRanges", new[] { 6f, 3f, 3f }, "dmgPercent", new[] { 1f, 0.6f, 0.3f }),
            new object[] { "rangeParabola", new Vector2(-0.083f, 1.5f) }, new object[] { "magicBoneName", new[] { "staff1", "staff2", "staff3", "staff4", "staff5" } });
        Sensor jump = Sens(null, "WizardJumpSensor", 2.4f, 0.5f, 1f, 2f);
        Set(b.gc, "wizardSettings", b.assets.sets["Lvl12Wizard"], "wizardInitPlace", Go("WizardPlace", null, 6f, 0f).transform, "wizardJumpSensor", jump);
    }

    // The shaman floats behind the ork tower, held by the rail before it, until the tower falls and it drops to
    // the ground (a dynamic body) and walks out under the rail; its eyes fly above the tower.
    public static void Lvl14()
    {
        Battle b = Level<Lvl14Controller>("Lvl14");
        // The rail spans y 1.5 to 3 at x 12, so it holds up a floating body and leaves room to
        // walk under it.
        Box(Go("Rail", null, 12f, 1.5f), 0.3f, 1.5f, 0f, 0.75f, false).gameObject.layer = EarlyLevelScenes.Obstacle;
        UnitController eye = b.assets.Unit("Orks", "BossShamanEye", typeof(UnitSettings), typeof(EyeUnitCtrl), typeof(EyeUnitAnim), 0.5f, 0.5f,
            "Atack:HitSound", null, Stats(12, 8, 12, 1, 1.5f, 0, "flying", true, "canJump", false),
            new object[] { "layer", Units1, "flyHeight", 4.8f, "atackRad", 5f, "atackSpeed", 6f, "groundSensor", null }, null);
        eye.rb.bodyType = RigidbodyType2D.Kinematic;
        eye.unitAnim.animator.runtimeAnimatorController = new RuntimeAnimatorController("Eye", "Walk", Clip("Atack", 0.6f, true, "HitSound"), Clip("Walk", 0.6f, true, null));
        // Read back from the registry that Unit has just filled.
        UnitSettings eyeSet = (UnitSettings)b.assets.sets["BossShamanEye"];
        BossShamanCtrl shaman = Boss<BossShamanCtrl>(b, "BossShaman", typeof(WizardFireUnitSettings), typeof(BossShamanAnim), 1.2f, 1.8f,
            "Atack:HitSound,Hit|Atack2:PrepareMagic,LaunchProjectile", Stats(260, 10, 15, 1.5f, 1.2f, 2, "magicDamageMin", 8, "magicDamageMax", 12,
            "magicAtackRate", 3, "atackRange", 7, "dmgRad", 1.5f), new object[] { "eyeSet", eyeSet, "spawnEyesTime", 8f, "spawnEyeCntMin", 1, "spawnEyeCntMax", 3,
            "spawnOffset", new Vector2(-1.8f, 1.5f) },
            new object[] { "magicBoneName", "staff" });
        Set(b.gc, "eyeSet", eyeSet, "bossSet", b.assets.sets["BossShaman"], "bossShaman", shaman);
    }

    // The lancer of this level is the orks' lancer under the key the level waits for.
    public static void Lvl15()
    {
        Battle b = Level<Lvl15Controller>("Lvl15");
        // A copy, so the "Lancer" settings keep their own name and key.
        BaseSettings lancer = UnityEngine.Object.Instantiate(b.assets.sets["Lancer"]);
        lancer.name = lancer.unitKey = "OrkLancer";
        // Five slots, as the controller's army has; the last two are empty.
        UnitData[] army = { Data(b, "OrkWeak"), Data(b, "OrkSoldier"), new UnitData { settings = lancer }, null, null };
        Set(b.gc, "enemyUnits", army);
    }

    static UnitData Data(Battle b, string key)
    {
        return new UnitData { settings = b.assets.sets[key] };
    }

    public static void Lvl16()
    {
        Battle b = Level<Lvl16Controller>("Lvl16");
        Set(b.gc, "dragonSettings", b.assets.sets["Dragon"]);
    }

    // Lava at the orks' foot of the island: the units that wait there to jump stand in it.
    public static void Lvl19()
    {
        Battle b = Level<Lvl19Controller>("Lvl19");
        LavaSet set = So<LavaSet>("Lava", "dmgMin", 4, "dmgMax", 6, "dmgPeriod", 1,
            "contFilter", new ContactFilter2D { useLayerMask = true, layerMask = Mask(Units0, Units1) });
        LavaObj lava = Go("Lava", null, 3f, 0f).AddComponent<LavaObj>();
        lava.gameObject.layer = Sensors;
        // A 2.6 by 0.6 trigger from the ground up, centred on x 3.
        Set(lava, "lavaSet", set, "dmgCollider", Box(lava.gameObject, 2.6f, 0.6f, 0f, 0.3f, true));
        b.gc.GetComponent<LevelEvents>().lava = lava;
    }

    // The big ork roams before the ork tower (area 1), then wider (area 2) once the tower is hurt; it jumps at
    // the units in its jump area and spins (Atack2) at those in its spin area.
    public static void Lvl20()
    {
        Battle b = Level<Lvl20Controller>("Lvl20");
        // Area 1 spans x 4.75 to 10.25, and area 2 spans x 1 to 11, both 2 high around y 1.
        Collider2D yard = Area("BossArea1", null, 7.5f, 1f, 5.5f, 2f), field = Area("BossArea2", null, 6f, 1f, 10f, 2f);
        BossBigCtrl big = Boss<BossBigCtrl>(b, "BossBig", typeof(OrkGiantUnitSettings), typeof(BossBigAnim), 1.8f, 2.4f,
            "Atack:HitSound,Hit|Atack2:HitSound,Twirl", Stats(450, 15, 22, 1.5f, 1.5f, 3),
            new object[] { "lvlOnGroundColl1", yard, "lvlOnGroundColl2", field, "jumpDmgMin", 10, "jumpDmgMax", 15,
                "atack2DmgMin", 12, "atack2DmgMax", 18, "atack2Time", 6, "jumpTime", 5, "spawnOffset", new Vector2(3f, 0f) });
        // The spin area is centred on the boss, and the jump area lies 2.5 ahead of it.
        Set(big, "attack2Collider", Area("SpinArea", big.transform, 0f, 1.2f, 4f, 2.4f), "jumpColl", Area("JumpArea", big.transform, 2.5f, 1.2f, 3f, 2.4f));
        Set(b.gc, "bossSet", b.assets.sets["BossBig"], "bossBig", big, "poster1", Poster<PosterDialog>(b, "PosterLvl20Intro"),
            "poster2", Poster<PosterDialog>(b, "PosterLvl20End"));
    }
}

// Prints the boss's state, the eyes, dragon and wizard as they come and go, the wizard's lock on the watch tower,
// the collectible counter and the burns of units standing in lava; points dialog-next at the shown poster.
public class LevelEvents : MonoBehaviour
{
    public UnitController boss;
    public LavaObj lava;
    public CollectableDisp items;
    public List<Button> posters = new List<Button>();
    string bossState, itemText;
    /// <summary>
    /// The eyes, dragon and wizard being tracked, each with its last printed state.
    /// </summary>
    readonly Dictionary<UnitController, string> special = new Dictionary<UnitController, string>();
    /// <summary>
    /// Replaced every frame with the units in the lava during that frame.
    /// </summary>
    Dictionary<UnitController, float> inLava = new Dictionary<UnitController, float>();
    /// <summary>
    /// A private field read by reflection. If it is missing, GetValue throws once the big ork is
    /// the boss.
    /// </summary>
    static readonly FieldInfo stateNum = typeof(BossBigCtrl).GetField("stateNum", BindingFlags.Instance | BindingFlags.NonPublic);

    void Update()
    {
        // When several posters are active, the last one in the list wins.
        foreach (Button next in posters)
            if (next.isActiveAndEnabled)
                EarlyLevelScenes.posterNext = next;
        BaseGameController gc = BaseGameController.inst;
        if (gc == null || gc.myTeam == null)
            return;
        // The reference itself is compared, not UnityEngine.Object's ==, so the boss is reported
        // as long as the field holds it.
        if ((object)boss != null)
        {
            // Death is checked first, so a dead boss always reads "killed" whatever its kind.
            string s = boss.death ? "killed" : boss is BossBigCtrl ? "state " + stateNum.GetValue(boss)
                : boss is BossShamanCtrl ? (boss.rb.bodyType == RigidbodyType2D.Dynamic ? "dynamic body, comes out" : "kinematic, casting from its place")
                : boss.IsActive() ? "awake" : "asleep";
            if (s != bossState)
                Print(boss.name + ": " + s + string.Format(CultureInfo.InvariantCulture, " (hp {0:0} at {1:0.0})", boss.actHealth, boss.transform.position.x));
            bossState = s;
        }
        // Every tracked unit is assumed gone until it is found again this frame.
        List<UnitController> gone = new List<UnitController>(special.Keys);
        foreach (Team t in new[] { gc.myTeam, gc.enemyTeam })
        {
            foreach (UnitController u in t.units)
            {
                string key = u.settings != null ? u.settings.unitKey : "";
                // Only eyes, the dragon and the wizard are tracked, and never the boss itself.
                if (u == boss || (key != "BossShamanEye" && key != "Dragon" && key != "Lvl12Wizard"))
                    continue;
                gone.Remove(u);
                string s = u.lockUnit ? "on the watch tower" : "";
                string was;
                // The first sighting prints the spawn. A return to the empty state prints nothing.
                if (!special.TryGetValue(u, out was))
                    Print(string.Format(CultureInfo.InvariantCulture, "{0} spawned at ({1:0.0}, {2:0.0})", u.name, u.transform.position.x, u.transform.position.y));
                else if (s != was && s != "")
                    Print(u.name + " " + s);
                special[u] = s;
            }
        }
        foreach (UnitController u in gone)
        {
            Print(string.Format(CultureInfo.InvariantCulture, "{0} gone (hp {1:0})", u.name, u.actHealth));
            special.Remove(u);
        }
        if (items != null && items.valueText.text != itemText)
        {
            itemText = items.valueText.text;
            // An empty counter is not printed.
            if (itemText != "")
                Print("items collected: " + itemText);
        }
        if (lava != null)
            Burns();
    }

    // Health lost since the last frame by the units that stand in the lava.
    void Burns()
    {
        // At most 20 overlapping colliders are seen per frame.
        Collider2D[] hits = new Collider2D[20];
        int n = lava.dmgCollider.OverlapCollider(lava.lavaSet.contFilter, hits);
        Dictionary<UnitController, float> now = new Dictionary<UnitController, float>();
        for (int i = 0; i < n; i++)
        {
            UnitController u = hits[i].GetComponent<UnitController>();
            float was;
            // A unit with several colliders is counted once.
            if (u == null || now.ContainsKey(u))
                continue;
            now[u] = u.actHealth;
            // A unit prints only if it was in the lava last frame and has lost health since. Its
            // first frame in the lava never prints.
            if (inLava.TryGetValue(u, out was) && u.actHealth < was)
                Print(string.Format(CultureInfo.InvariantCulture, "{0} burns in the lava: hp {1:0.0} -> {2:0.0}", u.name, was, u.actHealth));
        }
        inLava = now;
    }

    static void Print(string s)
    {
        // The time is right-aligned in 7 characters, e.g. "[  12.50s]".
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:0.00}s] {1}", Time.unscaledTime, s));
    }
}
