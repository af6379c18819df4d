// The level scenes "Lvl1".."Lvl6": each is the battle scene with the level's controller in place of GameController,
// plus the level's own objects and assets: its dialog file, tutorial pointer, obstacle, bogey tower, poster, grass.
// Actions: dialog-next (the shown poster's or dialog's "next" button), aim (the catapult button: the next tap is its
// target). The level's steps print as they change.
using System;
using System.Globalization;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Assets;

/// <summary>
/// Builds each tutorial level on top of the common battle. Two static fields are shared across a
/// scene: posterNext, which the dialog-next action clicks, and the prefabs holder used for
/// templates.
/// </summary>
public static class EarlyLevelScenes
{
    /// <summary>
    /// Layer index used for level blocks. Level names it and gives every team the mask 1 &lt;&lt;
    /// 20 as its obstacles.
    /// </summary>
    public const int Obstacle = 20;
    /// <summary>
    /// Level resets this to null for each scene. Lvl5, or LevelEvents in the later levels, points
    /// it at a poster's button, and Do prefers it while that button is active.
    /// </summary>
    public static Button posterNext;
    /// <summary>
    /// Inactive parent, so the templates placed under it (the tutorial hand, the bogey) stay
    /// inactive in the hierarchy.
    /// </summary>
    static Transform prefabs;

    public static void Register()
    {
        Engine.RegisterScene("Lvl1", Lvl1);
        Engine.RegisterScene("Lvl2", Lvl2);
        Engine.RegisterScene("Lvl3", Lvl3);
        Engine.RegisterScene("Lvl4", Lvl4);
        Engine.RegisterScene("Lvl5", Lvl5);
        Engine.RegisterScene("Lvl6", Lvl6);
        Program.actionHandlers.Add(Do);
    }

    /// <summary>
    /// Returns false for any other verb so the next handler can take it. For its own two verbs it
    /// returns true even when it only prints a message.
    /// </summary>
    static bool Do(string verb, string[] args)
    {
        if (verb != "dialog-next" && verb != "aim")
            return false;
        Battle b = BattleScene.current;
        if (b == null || b.gc == null)
            Console.WriteLine("  no battle in this scene");
        else if (verb == "aim")
        {
            // The click itself starts aiming if the catapult allows it; the printed flag is read
            // afterwards to show whether it did.
            b.catapult.OnPointerClick(new PointerEventData(EventSystem.current));
            Console.WriteLine("  catapult " + (b.ui.catapultBut.aiming ? "aiming: tap the target" : "not ready"));
        }
        else
        {
            // A visible poster's button wins over the battle's own dialog button.
            Button next = posterNext != null && posterNext.isActiveAndEnabled ? posterNext : b.dialogNext;
            if (!next.isActiveAndEnabled)
                Console.WriteLine("  no dialog is shown");
            next.OnPointerClick(new PointerEventData(EventSystem.current));
        }
        return true;
    }

    // The battle scene run by the level controller T: the level's name, enemy, dialog file "Dialogs/<name>", tutorial
    // pointer, towers and armies (unit keys, tower first), the obstacle layer of both teams.
    public static Battle Level<T>(string name, string[] army0, string[] army1) where T : BaseGameController
    {
        // The controller object exists before BattleScene.Common is called, and the controller is
        // handed to it to build the battle around.
        T gc = new GameObject(typeof(T).Name).AddComponent<T>();
        Battle b = BattleScene.Common(gc, army0, army1);
        // Clears a poster button left by an earlier level scene, so dialog-next cannot click a
        // stale one.
        posterNext = null;
        prefabs = new GameObject("LevelPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        // Gives layer 20 a name in the layer table before teams and blocks use it.
        LayerMask.layerNames[Obstacle] = "Obstacle";
        foreach (TeamSettings t in b.assets.teams)
            t.obstacles = 1 << Obstacle;
        // Set takes alternating field names and values. The same level name goes into all three
        // name fields of the game info.
        Set(b.assets.gameInfo, "gameName", name, "sceneName", name, "dispName", name);
        GameObject hand = Go("TutorialHand", prefabs);
        hand.AddComponent<SpriteRenderer>().sprite = new Sprite("Hand");
        // The first key of each army is its tower, so towersSets holds the player's and the
        // enemy's towers, and the player's remaining keys fill unitsSets.
        Set(gc, "lvlEnemy", b.assets.enemy, "dialogFile", "Dialogs/" + name,
            "towersSets", new[] { Data(b, army0[0]), Data(b, army1[0]) }, "unitsSets", Army(b, army0));
        // GetField with no flags finds only public fields. Controllers that do not declare these
        // fields simply skip the assignment.
        if (typeof(T).GetField("tutor") != null)
            Set(gc, "tutor", So<TutorialSO>("Tutorial", "hintPrefab", hand, "animTime", 1.5f));
        if (typeof(T).GetField("enemyUnits") != null)
            Set(gc, "enemyUnits", Army(b, army1));
        if (typeof(T).GetField("coinsCollectors") != null)
            Set(gc, "coinsCollectors", b.coins, "coinsSet", b.assets.coins);
        // LevelSteps is added to the controller's own object because it finds the controller
        // through GetComponent.
        gc.gameObject.AddComponent<LevelSteps>();
        return b;
    }

    static UnitData Data(Battle b, string key)
    {
        return new UnitData { settings = b.assets.sets[key] };
    }

    /// <summary>
    /// Fixed five slots. The key at index 0 (the tower) is skipped and key i goes to slot i-1. For
    /// example, Lvl2's {"Tower","Weak","Soldier"} becomes [Weak, Soldier, null, null, null]. More
    /// than six keys would run past the array.
    /// </summary>
    static UnitData[] Army(Battle b, string[] keys)
    {
        UnitData[] army = new UnitData[5];
        for (int i = 1; i < keys.Length; i++)
            army[i - 1] = Data(b, keys[i]);
        return army;
    }

    // The enemy's general AI of the battle scene.
    public static BaseAI Ai(Battle b)
    {
        // Team index 1 is the enemy side, so this AI plays the ork army.
        return BattleScene.Ai("general", b, 1);
    }

    // The first battles: the general AI, its tower giving half the energy.
    static BaseAI EasyAi(Battle b)
    {
        ((TowerSettings)b.assets.sets["OrkTower"]).energyIncome /= 2f;
        // The ork tower's energyIncome is halved in place on the battle's settings asset. Each
        // level scene calls this once.
        return Ai(b);
    }

    // The tutorial levels' field is flat; levels 1 and 2 have no watch tower (their controllers never set one up),
    // level 3 has it on the ground.
    static void Flat(Battle b, bool watchTower)
    {
        // Hiding the island and emptying islandSens keeps the field flat, with no sensor left to
        // react to it.
        GameObject.Find("Island").SetActive(false);
        b.lvlObjs.islandSens[0].gameObject.SetActive(false);
        b.lvlObjs.islandSens = new IslandSensors[0];
        // The watch tower is moved to the ground, with its unit place 2.2 above its foot.
        b.lvlObjs.watchTowers[0].transform.localPosition = Vector3.zero;
        b.lvlObjs.watchTowers[0].unitPlace.localPosition = new Vector3(0f, 2.2f);
        b.lvlObjs.watchTowers[0].gameObject.SetActive(watchTower);
        // An empty array rather than a hidden tower, so code that walks watchTowers finds nothing
        // for levels 1 and 2.
        if (!watchTower)
            b.lvlObjs.watchTowers = new WatchTowerCtrl[0];
    }

    /// <summary>
    /// The box is centred at h / 2, so its base sits on the object's origin. For example, h 0.6
    /// gives a box from 0 to 0.6.
    /// </summary>
    static GameObject Block(string name, float x, float w, float h)
    {
        GameObject go = Go(name, null, x);
        go.layer = Obstacle;
        Box(go, w, h, 0f, h / 2f, false);
        return go;
    }

    // The bogey: a tower that only regenerates, with its damage animation, effects and sounds.
    public static void Lvl1()
    {
        // The enemy army is the tower alone, so Army fills its five unit slots with null.
        Battle b = Level<Lvl1Controller>("Lvl1", new[] { "Tower", "Weak", "Giant", "Archer", "Soldier" }, new[] { "OrkTower" });
        Flat(b, false);
        Block("Obstacle", -4f, 0.4f, 0.6f);
        // The bogey is built as a template under the inactive prefabs holder, and its settings
        // name it as their prefab.
        GameObject go = Go("Bogey", prefabs);
        BogeyTower t = go.AddComponent<BogeyTower>();
        SkeletonAnimation skel = Go("Skeleton", go.transform).AddComponent<SkeletonAnimation>();
        skel.skeletonDataAsset = Skel("Bogey", Vector2.zero, new string[0], new[] { "body" }, new string[0],
            new SkeletonDataAsset.AnimationInfo("damage", 0.4f));
        TowerSettings s = So<TowerSettings>("Bogey", "unitKey", "Bogey", "unitName", "Bogey", "prefab", go, "health", 100, "armor", 0, "energyIncome", 0);
        Set(t, "settings", s, "coll", Box(go, 2f, 3f, 0f, 1.5f, false), "bogeySkel", skel, "dmgAnimation", "damage",
            "damegeFx", Ps(go.transform, "DamageFx", 0.5f, false), "damegeFxPlace", new Bounds(new Vector3(0f, 1.5f), new Vector3(2f, 3f)),
            "dieParts", Ps(go.transform, "DieParts", 1f, false), "coinsPlace", new Vector2(1.4f, 3.4f),
            "damageSound", So<SoundPreset>("BogeySounds", "clips", new[] { new AudioClip("BogeyHurt", 0.4f) }));
        // Replaces the towersSets set in Level, so the bogey's settings stand in for the enemy
        // tower.
        Set(b.gc, "towersSets", new[] { Data(b, "Tower"), new UnitData { settings = s } }, "timeToAttackBogey", 3f);
    }

    public static void Lvl2()
    {
        Battle b = Level<Lvl2Controller>("Lvl2", new[] { "Tower", "Weak", "Soldier" }, new[] { "OrkTower", "OrkWeak" });
        Flat(b, false);
        Lvl2DummyAI ai = Go("DummyAI", null).AddComponent<Lvl2DummyAI>();
        // The dummy AI is made here and then given to the controller through dummyAi, together
        // with the block at x -6.
        ai.spawnTime = 10f;
        Set(b.gc, "dummyAi", ai, "obstacle", Block("Obstacle", -6f, 0.4f, 1f));
    }

    public static void Lvl3()
    {
        Battle b = Level<Lvl3Controller>("Lvl3", new[] { "Tower", "Weak", "Archer", "Soldier", "Giant" }, new[] { "OrkTower", "OrkWeak", "OrkArcher", "OrkSoldier" });
        Flat(b, true);
        Lvl3DummyAI ai = Go("DummyAI", null).AddComponent<Lvl3DummyAI>();
        Set(ai, "armySize", 3, "archNumInArmy", 1, "archSpawnPos", new Vector3(0.8f, 0.1f), "spawnTime", 5,
            "catapultScoreThreshold", 20, "catapultKillKoef", 0.5f, "catapultRangeKoef", 0.3f);
        GameObject obstacle = Block("Obstacle", -2.2f, 0.4f, 1f);
        // The block starts inactive and is handed to the controller through the obstacle field.
        obstacle.SetActive(false);
        Set(b.gc, "dummyAi", ai, "obstacle", obstacle);
    }

    public static void Lvl4()
    {
        Battle b = Level<Lvl4Controller>("Lvl4", new[] { "Tower", "Weak", "Soldier", "Archer", "Giant" }, new[] { "OrkTower", "OrkWeak", "OrkSoldier" });
        Set(b.gc, "ai", EasyAi(b));
    }

    // The poster: a full-screen picture with the speaker, the line and its "next" button.
    public static void Lvl5()
    {
        Battle b = Level<Lvl5Controller>("Lvl5", new[] { "Tower", "Weak", "Soldier", "Archer", "Giant" }, new[] { "OrkTower", "OrkWeak", "OrkSoldier" });
        PosterDialog poster = Go("Poster", b.ui.transform).AddComponent<PosterDialog>();
        Set(poster, "speakerText", Txt(poster.transform, "Speaker"), "dialogText", Txt(poster.transform, "Text"));
        poster.gameObject.AddComponent<Image>().sprite = new Sprite("PosterLvl5");
        // Kept in posterNext so dialog-next reaches this button while the poster is shown.
        posterNext = Go("Next", poster.transform).AddComponent<Button>();
        posterNext.onClick.AddListener(poster.ShowNext);
        // The poster starts hidden; nothing is visible until it is activated.
        poster.gameObject.SetActive(false);
        Set(b.gc, "ai", EasyAi(b), "poster", poster);
    }

    // Grass tufts on the field, the counter beside the tower's health and the black screen that fades in.
    public static void Lvl6()
    {
        Battle b = Level<Lvl6Controller>("Lvl6", new[] { "Tower", "Weak", "Soldier", "Archer", "Giant" }, new[] { "OrkTower", "OrkWeak", "OrkSoldier" });
        // Four tufts placed symmetrically, two on each side of the field centre.
        float[] places = { -7f, -4.5f, 4.5f, 7f };
        GrassCollectCtrl[] grasses = new GrassCollectCtrl[places.Length];
        for (int i = 0; i < places.Length; i++)
        {
            GameObject g = Go("Grass", Go("GrassPlace" + i, null, places[i], 0.3f).transform);
            // Each tuft sits on the Coins layer with a trigger box of 0.5 by 0.5 at its centre.
            g.layer = Coins;
            Box(g, 0.5f, 0.5f, 0f, 0f, true);
            grasses[i] = g.AddComponent<GrassCollectCtrl>();
            Set(grasses[i], "flySpeed", 8, "flyAcc", 12, "stopDistKoef", 1, "rotSpeed", 6, "flyDecT", 4,
                "flyParts", Ps(g.transform, "FlyParts", 1f, true), "burstParts", Ps(g.transform, "Burst", 0.4f, false),
                "sounds", So<SoundPreset>("GrassSounds", "clips", new[] { new AudioClip("GrassAppear", 0.3f), new AudioClip("GrassFly", 0.5f) }));
        }
        CollectableDisp disp = Go("GrassCounter", b.ui.transform).AddComponent<CollectableDisp>();
        disp.valueText = Txt(disp.transform, "Value");
        Image fade = Go("Fadeout", b.ui.transform).AddComponent<Image>();
        // The player needs three of the four tufts to win; the fade image and its speed go to the
        // controller.
        Set(b.gc, "ai", EasyAi(b), "grasses", grasses, "grassToWin", 3, "collDisp", disp, "fadeoutImage", fade, "fadeoutSpeed", 1f);
    }

    static TMP_Text Txt(Transform parent, string name)
    {
        return Go(name, parent).AddComponent<TextMeshProUGUI>();
    }
}

// Prints the level's step (its tutorial or dialogue state), the grass counter, the fade and the player's recorded
// progress as they change.
public class LevelSteps : MonoBehaviour
{
    /// <summary>
    /// The last value printed for each line. Each stays null until its first Print.
    /// </summary>
    string step, grass, fade, progress;

    void Start()
    {
        string none = null;
        // none is a throwaway reference, so the scene line is printed exactly once.
        Print("scene", Engine.activeScene + " run by " + GetComponent<BaseGameController>().GetType().Name, ref none);
    }

    void Update()
    {
        BaseGameController gc = GetComponent<BaseGameController>();
        // Reads the controller's private tutorSeq, or dialogueSeq if tutorSeq is absent.
        // Controllers with neither field print no step.
        FieldInfo f = gc.GetType().GetField("tutorSeq", BindingFlags.Instance | BindingFlags.NonPublic);
        if (f == null)
            f = gc.GetType().GetField("dialogueSeq", BindingFlags.Instance | BindingFlags.NonPublic);
        Lvl6Controller l6 = gc as Lvl6Controller;
        if (f != null)
            Print("step", (string)f.GetValue(gc), ref step);
        if (l6 != null)
        {
            Print("grass", l6.collDisp.valueText.text, ref grass);
            // An alpha below 0.99 counts as fading. From 0.99 up the image is reported black.
            Print("fade", !l6.fadeoutImage.gameObject.activeSelf ? "off" : l6.fadeoutImage.color.a < 0.99f ? "fading" : "black", ref fade);
        }
    }

    void LateUpdate()
    {
        MyLocalPlayer p = MyLocalPlayer.inst;
        // Nothing is printed until the local player exists.
        if (p == null)
            return;
        string units = "";
        foreach (UnitSerData u in p.gameSaveData.units)
            units += " " + u.key + ":" + u.lvl;
        // The next level's scene name is looked up through GetNextSeason and GetNextLvl in the
        // player's local level list.
        Print("progress", string.Join(",", p.gameSaveData.progress) + ", next level " + p.localLevels.seasons[p.GetNextSeason()].lvls[p.GetNextLvl()].sceneName
            + ", collection" + units, ref progress);
    }

    /// <summary>
    /// Prints only on a change. An empty first value is swallowed: was null with now "" prints
    /// nothing but stores "". After that, "Intro" prints, and a later "" prints as "-".
    /// </summary>
    static void Print(string what, string now, ref string was)
    {
        if (now != was && (was != null || now != ""))
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:0.00}s] {1}: {2}", Time.unscaledTime, what, now == "" ? "-" : now));
        was = now;
    }
}
