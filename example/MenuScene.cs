// The main menu ("menu", the scene SceneLoader loads), built in code as the Unity scene holds it: the local player
// kept across scenes with its default player set and the levels, the resources panel, the menu windows, a chest slot
// with its countdown and window, the selected army's tower and unit, the snapping scroll list and the scene loader.
// Actions, each the call its button makes: spend-gold N, add-cards KEY N, level-up KEY, add-res TYPE N, open-chest,
// show-window NAME, play [SCENE] (the map's play button: the next level, or the scene named), select-army N (the army
// window's choice), preview CALL (a tap on the shown army: jump, attack, damage, turn, color N, flag N, reinit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using MyMenus;
using Spine.Unity;
using TMPro;
using UnitAnimation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Assets;

/// <summary>
/// Builds the menu scene in code and then drives it from text actions and status prints. Register
/// ties Build to the "menu" scene name and adds Do to the program's action handlers. Build fills
/// the static fields (allArmy, menu, chest, preview, fxPool, scroll), and Status, Do and Preview
/// read them later, so those work only after Build has run for the menu scene. Build prepares the
/// assets, menu prefabs and card levels first. It then creates the player object with its default
/// set and twenty levels, followed by resources, windows, the chest, the preview and the scroll
/// list. Two coroutines on the menu manager print the profile one frame after the build and log the
/// preview's clip changes and effect starts each frame.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// The invariant culture makes parsed arguments and printed numbers use '.' as the decimal sign
    /// on any machine locale.
    /// </summary>
    static readonly CultureInfo ci = CultureInfo.InvariantCulture;
    static AllArmySettings allArmy;
    static MenuManager menu;
    static Chest chest;
    static MenuArmyPreview preview;
    static MegaPool fxPool;
    static TestScrollSnap scroll;

    public static void Register()
    {
        Engine.RegisterScene("menu", Build);
        Program.actionHandlers.Add(Do);
    }

    public static void Build()
    {
        Assets a = Make(new[] { "Tower" }, new[] { "OrkTower" });
        allArmy = a.allArmy;
        MenuPrefabs(a);
        CardLevels(allArmy, 5);
        Program.sceneStatus = Status;
        // The prefs are printed only while MyLocalPlayer.inst is still null, that is, before a
        // local player instance exists.
        if (MyLocalPlayer.inst == null)
            PrintPrefs();

        LocalPlayerSO defaults = So<LocalPlayerSO>("DefaultPlayer", "dispName", "Knight", "level", 1, "primaryColorNum", 0, "secondaryColorNum", 1);
        // Each army lists its tower key first, then its unit keys, and Army places those keys in
        // slots 0, 1 and so on.
        defaults.armies = new[] { Army("Tower", "Soldier", "Archer", "Weak"), Army("Tower", "Archer", "Soldier"), Army("Tower", "Weak", "Giant") };
        // one season, level N at index N - 1 as the levels' UpdateProgress(0, N - 1) has it; level 9 has no controller
        // of its own: it is the generic battle (GameController)
        LevelsSO levels = So<LevelsSO>("Levels", "seasons", new List<LevelsSO.Season> { new LevelsSO.Season { lvls = new List<GameInfo>() } });
        // Lvl9 keeps its gameName "Lvl9" and its dispName "Level 9"; only its sceneName differs.
        for (int i = 1; i <= 20; i++)
            levels.seasons[0].lvls.Add(So<GameInfo>("Lvl" + i, "gameName", "Lvl" + i, "sceneName", i == 9 ? "battle" : "Lvl" + i, "dispName", "Level " + i));
        MyLocalPlayer player = Go("MyLocalPlayer", null).AddComponent<MyLocalPlayer>();
        // Set takes alternating member names and values; the player starts with empty save data.
        Set(player, "playerData", new MyLocalPlayer.LocalPlayerSaveData(), "gameSaveData", new MyLocalPlayer.GameSaveData(),
            "defaultPlayerSet", defaults, "localLevels", levels);
        Go("SparksNet", null).AddComponent<SparksNet>();
        Go("SceneLoader", null).AddComponent<SceneLoader>();

        MyResources res = Go("Resources", null).AddComponent<MyResources>();
        res.panel = Go("Panel", res.transform);
        // The order matters: Status and PrintProfile treat index 0 as gold and index 1 as gems.
        res.resTexts = new TMP_Text[] { Txt(res.panel.transform, "Gold"), Txt(res.panel.transform, "Gems") };

        // the test script opens the first window; the manager then opens the one the scene was loaded for
        GameObject menuGo = Go("Menu", null);
        MenuTest test = menuGo.AddComponent<MenuTest>();
        menu = menuGo.AddComponent<MenuManager>();
        // The windows list follows this order, and Status reports the last active window in it.
        string[] names = { "Main", "Map", "Army", "Shop" };
        foreach (string n in names)
            menu.windows.Add(Go(n, menu.transform));
        Set(test, "menusNames", names, "manager", menu);
        menu.StartCoroutine(PrintWhenLoaded());

        // The chest window and the chest slot share one sprite array, and Status prints the shown
        // sprite's name.
        Sprite[] chestSprites = { new Sprite("Chest0"), new Sprite("Chest1"), new Sprite("Chest2") };
        ChestWindow cw = Go("ChestWindow", null).AddComponent<ChestWindow>();
        cw.window = Go("Window", cw.transform);
        Set(cw, "chestImage", cw.window.AddComponent<Image>(), "sprites", chestSprites, "timeText", Txt(cw.window.transform, "Time"));
        cw.window.SetActive(false);
        chest = Go("ChestSlot", null, 3f, 1f).AddComponent<Chest>();
        ChestCountDown timer = Go("ChestTimer", null).AddComponent<ChestCountDown>();
        timer.timeText = Txt(timer.transform, "Time");
        timer.gameObject.SetActive(false);
        Set(chest, "timer", timer, "timerOffset", new Vector2(0f, 1f), "spriteRender", Go("Sprite", chest.transform).AddComponent<SpriteRenderer>(),
            "sprites", chestSprites);
        // The slot's sprite starts hidden. Status treats that sprite's active state as "a chest is
        // in the slot" and prints "none" otherwise.
        chest.spriteRender.gameObject.SetActive(false);
        Go("Chests", null).AddComponent<MenuChests>().chests = new[] { chest };

        // This box sits on the Ground layer, the layer MenuPrefabs gives to every menu unit's
        // ground sensor.
        Box(Go("Ground", null), 12f, 1f, 0f, -0.5f, false).gameObject.layer = Ground;
        fxPool = Go("Pool", null).AddComponent<MegaPool>();
        fxPool.poolSet = a.pool;
        // WatchPreview yields before it first reads preview, so it can start before preview is
        // assigned on the next line.
        menu.StartCoroutine(WatchPreview());
        preview = Go("ArmyPreview", null).AddComponent<MenuArmyPreview>();
        Set(preview, "allArmy", allArmy, "playerColors", a.colors, "towerPlace", Go("TowerPlace", preview.transform, -3f).transform,
            "unitPlace", Go("UnitPlace", preview.transform, 0f, 0.5f).transform);

        GameObject sv = Go("UnitsScroll", null);
        // The content is created with a RectTransform so the cast that hands it to the ScrollRect
        // succeeds.
        GameObject content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(sv.transform);
        for (int i = 0; i < 4; i++)
        {
            Transform card = new GameObject("Card" + i, typeof(RectTransform)).transform;
            card.SetParent(content.transform);
            // The four cards sit 300 apart, at x 0, 300, 600 and 900.
            card.localPosition = new Vector3(300f * i, 0f, 0f);
        }
        ScrollRect rect = sv.AddComponent<ScrollRect>();
        rect.content = (RectTransform)content.transform;
        scroll = sv.AddComponent<TestScrollSnap>();
        scroll.rect = rect;
    }

    static TMP_Text Txt(Transform parent, string name)
    {
        return Go(name, parent).AddComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// keys[0] becomes the tower and the rest fill army.units from slot 0, all at level 0. Slots
    /// left unfilled keep what ArmySerData's constructor put there, and Unit prints a null slot as
    /// "-".
    /// </summary>
    static ArmySerData Army(params string[] keys)
    {
        ArmySerData army = new ArmySerData();
        army.tower = new UnitSerData { key = keys[0], lvl = 0 };
        for (int i = 1; i < keys.Length; i++)
            army.units[i - 1] = new UnitSerData { key = keys[i], lvl = 0 };
        return army;
    }

    // The menu versions of every unit and tower: the same placeholder art with the menu scripts.
    static void MenuPrefabs(Assets a)
    {
        // Each factory call creates a fresh unit. Its ground sensor, if it has one, is limited to
        // the Ground layer, and the unit is stored as the menu prefab under the same key in
        // a.sets.
        foreach (KeyValuePair<string, Func<UnitController>> m in a.menuUnits)
        {
            UnitController u = m.Value();
            if (u.groundSensor != null)
                u.groundSensor.SetMask(Mask(Ground));
            a.sets[m.Key].menuPrefab = u.gameObject;
        }
        foreach (GameObject battleTower in a.towers)
        {
            // The menu tower is created as a sibling of the battle tower, under the same parent,
            // and named "Menu" plus the battle tower's name.
            GameObject tw = Go("Menu" + battleTower.name, battleTower.transform.parent);
            MenuTowerCtrl t = tw.AddComponent<MenuTowerCtrl>();
            SkeletonAnimation flag;
            CatapultVisual cv = TowerArt(tw, tw.name, out flag);
            // The "flagColor" and "flag" slot names are the ones Preview and Status look up on the
            // flag skeleton.
            Set(t, "bodyColl", Box(tw, 2f, 4f, 0f, 2f, false), "catapultVisual", cv, "flagsPictures", a.flags, "flagSkeleton", flag,
                "colorSlot", new[] { "flagColor" }, "textureAttach", "flag");
            a.sets[battleTower.name].menuPrefab = tw;
        }
    }

    // The card levels of every unit: level i needs cards[i] cards and the previous level's price in gold.
    static void CardLevels(AllArmySettings all, int count)
    {
        // count may not exceed this array's five entries, or cards[i] indexes past its end; Build
        // passes exactly 5.
        int[] cards = { 1, 2, 4, 10, 20 };
        foreach (AllArmySettings.UnitRaces race in all.races)
        {
            foreach (AllArmySettings.UnitPresets unit in race.units)
            {
                BaseSettings[] lvl = new BaseSettings[count];
                for (int i = 0; i < count; i++)
                {
                    // Level 0 reuses the original asset, while levels 1 and above are clones of
                    // it.
                    lvl[i] = i == 0 ? unit.lvl[0] : UnityEngine.Object.Instantiate(unit.lvl[0]);
                    lvl[i].name = unit.lvl[0].unitKey + "_" + i;
                    // a clone of level 0 comes with its link to level 1: the top level has none
                    lvl[i].next = null;
                    lvl[i].level = i;
                    lvl[i].cardsNeeded = cards[i];
                    // Prices rise by 50 per level: 50, 100, 150, 200, 250. For example, level 3
                    // needs 10 cards and carries a price of 200 gold.
                    lvl[i].cardPrice = new Price { type = MyResources.ResourceType.Gold, value = 50 * (i + 1) };
                    if (i > 0)
                    {
                        lvl[i].prev = lvl[i - 1];
                        // This overwrites the null set a few lines above for the previous level,
                        // so only the last level keeps next as null.
                        lvl[i - 1].next = lvl[i];
                    }
                }
                // The race's array is replaced, and every later lookup sees the five linked
                // levels.
                unit.lvl = lvl;
            }
        }
    }

    // ---- printing ----

    static void PrintPrefs()
    {
        // When no id was stored, the device's own identifier is used.
        string id = PlayerPrefs.GetString("LastId", SystemInfo.deviceUniqueIdentifier);
        // A null default tells an absent save apart from a stored empty one.
        string save = PlayerPrefs.GetString("SaveData_" + id, null);
        // The game save is reported in three states: absent, present and parsed by GetSaveGame, or
        // present but returning null.
        Console.WriteLine("PlayerPrefs " + PlayerPrefs.filePath + ": profile " + id + " " + (PlayerPrefs.HasKey("Player_" + id) ? "stored" : "not stored")
            + ", game save " + (save == null ? "not stored" : MyLocalPlayer.GetSaveGame(save, id) != null ? "stored" : "stored but unreadable"));
    }

    static string Unit(UnitSerData u)
    {
        return u == null ? "-" : u.key + ":" + u.lvl;
    }

    static void PrintProfile()
    {
        MyLocalPlayer p = MyLocalPlayer.inst;
        MyLocalPlayer.LocalPlayerSaveData d = p.playerData;
        StringBuilder s = new StringBuilder();
        s.AppendFormat(ci, "Profile {0} \"{1}\" level {2}, picture {3}, flag {4}, colours {5}/{6}, army {7}\n", d.playerId, d.dispName, d.level,
            d.pictNum, d.flagTexture, d.primaryColorNum, d.secondaryColorNum, d.selectedArmy);
        for (int i = 0; i < d.armies.Length; i++)
        {
            s.Append("  army ").Append(i).Append(": ").Append(Unit(d.armies[i].tower)).Append(" |");
            foreach (UnitSerData u in d.armies[i].units)
                s.Append(' ').Append(Unit(u));
            s.Append('\n');
        }
        // GetNextLvl is zero-based, so 1 is added to print the level number; index 0 is level 1.
        s.AppendFormat(ci, "  gold {0}, gems {1}, progress {2}, next level {3} of season {4}\n", p.gameSaveData.res[0], p.gameSaveData.res[1],
            string.Join(",", p.gameSaveData.progress), p.GetNextLvl() + 1, p.GetNextSeason());
        s.Append("  collection:");
        foreach (UnitSerData u in p.gameSaveData.units)
            s.AppendFormat(ci, " {0}:{1}({2} cards)", u.key, u.lvl, u.progress);
        Console.WriteLine(s.ToString());
    }

    static IEnumerator PrintWhenLoaded()
    {
        // One frame passes before the profile is read, so it reflects the state after the
        // components created in Build have begun running.
        yield return null;
        PrintProfile();
    }

    // Each frame: the preview unit's clip when it changes, and the effects that start.
    static IEnumerator WatchPreview()
    {
        string clip = null;
        HashSet<PartFxPlayer> playing = new HashSet<PartFxPlayer>();
        while (true)
        {
            yield return null;
            string now = preview.unit != null ? preview.unit.unitAnim.animator.currentClipName : null;
            // A change to null prints nothing but resets clip, so the same clip prints again when
            // a unit reappears.
            if (now != clip && now != null)
                Console.WriteLine(string.Format(ci, "[{0,7:0.00}s] preview {1}: clip {2}", Time.unscaledTime, preview.unit.name, now));
            clip = now;
            // Inactive children are included so that effects which switch off can be dropped from
            // the set. HashSet.Add returns false for one already there, so each activation prints
            // once; if it deactivates and returns, it prints again.
            foreach (PartFxPlayer fx in fxPool.GetComponentsInChildren<PartFxPlayer>(true))
            {
                if (fx.gameObject.activeSelf && playing.Add(fx))
                    Console.WriteLine(string.Format(ci, "[{0,7:0.00}s] effect {1} at ({2:0.0}, {3:0.0})", Time.unscaledTime, fx.name.Replace("(Clone)", ""),
                        fx.transform.position.x, fx.transform.position.y));
                else if (!fx.gameObject.activeSelf)
                    playing.Remove(fx);
            }
        }
    }

    static void Status()
    {
        // Nothing is printed outside the menu or on the frame the scene loaded, when
        // timeSinceLevelLoad is still 0.
        if (Engine.activeScene != "menu" || Time.timeSinceLevelLoad <= 0f)
            return;
        MyLocalPlayer p = MyLocalPlayer.inst;
        int season = p.GetNextSeason(), next = p.GetNextLvl();
        string window = "-";
        foreach (GameObject w in menu.windows)
            if (w.activeSelf)
                window = w.name;
        string chestText = chest.spriteRender.gameObject.activeSelf ? chest.spriteRender.sprite.name + " " + chest.timer.timeText.text : "none";
        Console.WriteLine(string.Format(ci, "[{0,7:0.00}s] gold {1} gems {2} | progress {3} next {4} | units {5} | window {6} | chest {7} | tower {8} | unit {9} | scroll {10:0}",
            Time.unscaledTime, MyResources.inst.resTexts[0].text, MyResources.inst.resTexts[1].text, string.Join(",", p.gameSaveData.progress),
            p.localLevels.seasons[season].lvls[next].sceneName, p.gameSaveData.units.Count, window, chestText,
            preview.tower != null ? preview.tower.flagSkeleton.skeleton.FindSlot("flag").attachment.ToString() : "-",
            preview.unit != null ? preview.unit.name + " " + preview.unit.unitAnim.animator.currentClipName : "-", scroll.locPos.x));
    }

    // ---- the buttons ----

    static bool Do(string verb, string[] args)
    {
        // Returning false outside the menu, and for any verb not listed below, leaves the action
        // unhandled here.
        if (Engine.activeScene != "menu")
            return false;
        MyLocalPlayer p = MyLocalPlayer.inst;
        switch (verb)
        {
            case "spend-gold":
                // The gold is read before spending, so the line shows before and after even when
                // SpentGold refuses.
                int gold = p.gameSaveData.res[0];
                bool spent = p.SpentGold(int.Parse(args[0], ci));
                Console.WriteLine("  " + (spent ? "spent" : "refused") + ", gold " + gold + " -> " + p.gameSaveData.res[0]);
                return true;
            case "add-cards":
                UnitData card = Card(args[0]);
                // The level before the change is kept so PrintCard can show it as "before ->
                // after".
                int before = card.lvl;
                card.AddCards(int.Parse(args[1], ci));
                PrintCard(args[0], before);
                return true;
            case "level-up":
                gold = p.gameSaveData.res[0];
                card = Card(args[0]);
                before = card.lvl;
                Console.WriteLine("  " + (card.LevelUp() ? "levelled up" : "refused") + ", gold " + gold + " -> " + p.gameSaveData.res[0]);
                PrintCard(args[0], before);
                return true;
            case "add-res":
                // The resource name is matched ignoring case, so "gold" and "Gold" both parse.
                MyResources.inst.AddResource((MyResources.ResourceType)Enum.Parse(typeof(MyResources.ResourceType), args[0], true), int.Parse(args[1], ci));
                return true;
            case "open-chest":
                // The message is informational only; the click below is sent whether the slot is
                // empty or not.
                if (chest.info == null || chest.info.chestType < 0)
                    Console.WriteLine("  the chest slot is empty");
                // A fresh pointer event on the current event system stands in for the tap the slot
                // normally receives.
                chest.OnPointerClick(new PointerEventData(EventSystem.current));
                return true;
            case "show-window":
                menu.ShowWindow(args[0]);
                return true;
            case "select-army":
                // the army window's choice: the selected army is saved and the menu shows it when it opens again
                p.playerData.selectedArmy = int.Parse(args[0], ci);
                p.SavePlayerInst();
                // Reloading the menu makes it rebuild with the newly saved army.
                SceneLoader.inst.LoadScene("menu", string.Empty);
                return true;
            case "preview":
                Preview(args);
                return true;
            case "play":
                // With no argument, the scene comes from the player's next level in its season,
                // the same lookup Status prints.
                string scene = args.Length > 0 ? args[0] : p.localLevels.seasons[p.GetNextSeason()].lvls[p.GetNextLvl()].sceneName;
                SceneLoader.inst.LoadScene(scene, string.Empty);
                return true;
        }
        return false;
    }

    // A tap on the shown army: the call the menu's UI makes on the preview's unit or tower.
    static void Preview(string[] args)
    {
        // Every case below and the print at the end use u, and the turn, color, flag and print
        // steps also use t, so the preview must be showing both a unit and a tower.
        MenuUnitCtrl u = preview.unit;
        MenuTowerCtrl t = preview.tower;
        switch (args[0])
        {
            case "jump":
                u.Jump(1f);
                break;
            case "attack":
                // Atack is protected: the menu's own script calls it; the unit's hit lands on itself
                typeof(MenuUnitCtrl).GetMethod("Atack", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IDamagable), typeof(float) }, null)
                    .Invoke(u, new object[] { u, 5f });
                break;
            case "damage":
                u.Damage(5f);
                break;
            case "turn":
                u.SetOrientation(!u.direction);
                // The unit flips first, then the tower takes the unit's new direction, so the two
                // end up facing the same way.
                t.SetOrientation(u.direction);
                break;
            case "color":
                // The number is passed to playerColors.GetColor, and the same colour goes to both
                // the unit and the tower.
                Color color = preview.playerColors.GetColor(int.Parse(args[1], ci));
                u.SetColor(color);
                t.SetColor(color);
                break;
            case "flag":
                t.SetFlag(int.Parse(args[1], ci));
                break;
            case "reinit":
                u.ReInit();
                break;
        }
        // After any call, and also for an unknown one, the body slot's colour, the flag slot's
        // colour and attachment, and the localScale.x signs of both objects are printed as their
        // facing.
        Spine.Slot body = u.unitAnim.skeleton.skeleton.FindSlot("body"), flag = t.flagSkeleton.skeleton.FindSlot("flagColor");
        Console.WriteLine(string.Format(ci, "  unit {0} facing {1}, colour {2:0.0}/{3:0.0}/{4:0.0} | tower facing {5}, flag {6} colour {7:0.0}/{8:0.0}/{9:0.0}",
            u.name, u.transform.localScale.x, body.r, body.g, body.b, t.transform.localScale.x, t.flagSkeleton.skeleton.FindSlot("flag").attachment,
            flag.r, flag.g, flag.b));
    }

    // The unit's card as the collection window holds it: the owned unit, or the locked one.
    static UnitData Card(string key)
    {
        // GetUnit returns null for an unowned key, and the default card is then used.
        UnitSerData owned = MyLocalPlayer.inst.GetUnit(key);
        return owned != null ? allArmy.GetUnitDataBySerData(owned) : allArmy.GetDefaultUnit(key);
    }

    static void PrintCard(string key, int before)
    {
        UnitData c = Card(key);
        // A locked card (lvl below 0) aims at its own settings, while an owned one aims at the
        // next level. At the top level next is null, so the cards needed print as 0.
        BaseSettings goal = c.lvl < 0 ? c.settings : c.settings.next;
        Console.WriteLine(string.Format(ci, "  {0}: level {1} -> {2}, cards {3}/{4}, price {5} {6}, can level up: {7}", key, before, c.lvl,
            c.cardProgress, goal != null ? goal.cardsNeeded : 0, c.settings.cardPrice.value, c.settings.cardPrice.type, c.CanBeLvlUpped()));
    }
}
