// The network menu ("network", the scene the game returns to when a network battle is left), built in code as the
// Unity scene holds it: the local player, the connection to the game server (SparksNet with the GameSparks
// component) and the scene loader, all kept across scenes, and the find-match button. On a match the game loads
// "netBattle": the battle scene with the developer's sync test objects (TestSettingsSynch, NetworkSpawnerTest).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GameSparks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Assets;

/// <summary>
/// Builds the "network" and "netBattle" scenes and serves their actions and status lines. It keeps
/// the battle's assets and spawner test in statics, so battle-only verbs and status parts work only
/// after BuildBattle.
/// </summary>
public static class NetworkScene
{
    static readonly CultureInfo ci = CultureInfo.InvariantCulture;
    static Button findMatch;
    static NetworkSpawnerTest spawnerTest;
    static Assets assets;
    /// <summary>
    /// The last printed description of each setting, so Status prints a setting only when it has
    /// changed.
    /// </summary>
    static readonly Dictionary<ScriptableObject, string> shownSettings = new Dictionary<ScriptableObject, string>();

    public static void Register()
    {
        // "network" must match SceneLoader.menuScene below, and "netBattle" must match the
        // GameInfo sceneName given to SparksNet.
        Engine.RegisterScene("network", Build);
        Engine.RegisterScene("netBattle", BuildBattle);
        Program.actionHandlers.Add(Do);
        Program.sceneStatus += Status;
    }

    static void Build()
    {
        Program.wallTime = true;
        // every army of a new profile is the example's player army (--army0)
        LocalPlayerSO defaults = So<LocalPlayerSO>("DefaultPlayer", "dispName", "Player " + SystemInfo.deviceUniqueIdentifier);
        // Each army gets army0[0] as its tower and army0[1..5] as its units. Entries past the
        // sixth are ignored. If army0 is shorter, the remaining unit slots keep their defaults.
        for (int i = 0; i < defaults.armies.Length; i++)
        {
            defaults.armies[i].tower = new UnitSerData { key = BattleScene.army0[0], lvl = 0 };
            for (int u = 1; u < BattleScene.army0.Length && u <= 5; u++)
                defaults.armies[i].units[u - 1] = new UnitSerData { key = BattleScene.army0[u], lvl = 0 };
        }
        Set(Go("MyLocalPlayer", null).AddComponent<MyLocalPlayer>(), "playerData", new MyLocalPlayer.LocalPlayerSaveData(),
            "gameSaveData", new MyLocalPlayer.GameSaveData(), "defaultPlayerSet", defaults);
        GameObject net = Go("SparksNet", null);
        Set(net.AddComponent<SparksNet>(), "netBattle", So<GameInfo>("NetBattle", "gameName", "netBattle", "sceneName", "netBattle", "dispName", "Network battle"));
        net.AddComponent<GameSparksUnity>();
        Go("SceneLoader", null).AddComponent<SceneLoader>().menuScene = "network";
        findMatch = Go("FindMatch", null).AddComponent<Button>();
        // SparksNet.inst is read at click time, not when the listener is added.
        findMatch.onClick.AddListener(() => SparksNet.inst.FindMatch());
    }

    // The battle scene, a settings sync object listing every unit, tower and payload setting, and the spawner test
    // with its pool of test objects (a text label and a visual child that follows the synced position).
    static void BuildBattle()
    {
        Battle b = BattleScene.Build(null, null);
        assets = b.assets;
        List<UnitSettings> units = new List<UnitSettings>();
        List<TowerSettings> towers = new List<TowerSettings>();
        // Anything that is neither a unit nor a tower is left out here; the payload is passed on
        // its own.
        foreach (BaseSettings s in assets.sets.Values)
        {
            if (s is UnitSettings)
                units.Add((UnitSettings)s);
            else if (s is TowerSettings)
                towers.Add((TowerSettings)s);
        }
        Set(Go("SettingsSync", null).AddComponent<TestSettingsSynch>(), "netId", "Settings", "pSettings", new[] { assets.payload },
            "tSettings", towers.ToArray(), "uSettings", units.ToArray());
        // Status indexes this map for every setting, so it must hold each one before the first
        // battle status line. Clearing drops settings left from an earlier battle.
        shownSettings.Clear();
        foreach (ScriptableObject s in Settings())
            shownSettings[s] = Describe(s);

        Transform prefabs = Go("TestPrefabs", null).transform;
        // The template stays under an inactive parent, so it never runs itself; only the pool's
        // copies do.
        prefabs.gameObject.SetActive(false);
        GameObject obj = Go("TestObj", prefabs);
        Set(obj.AddComponent<TestSyncObj>(), "lerpkoef", 5f, "visObj", Go("Vis", obj.transform).transform,
            "testText", Go("Text", obj.transform).AddComponent<TextMeshPro>());
        PoolSet pool = So<PoolSet>("TestPool", "poolSets", new[] { new PoolSet.Pool { key = "TestObj", prefab = obj, initPoolSize = 1 } });
        Go("TestPool", null).AddComponent<MegaPool>().poolSet = pool;
        spawnerTest = Go("NetworkSpawnerTest", null).AddComponent<NetworkSpawnerTest>();
        // testKey must equal the pool key "TestObj" above.
        Set(spawnerTest, "testPool", pool, "testKey", "TestObj", "holder", Go("TestObjects", null).transform);
    }

    static List<ScriptableObject> Settings()
    {
        // A copy, so adding the payload leaves assets.sets unchanged. Sets come first, then the
        // payload.
        List<ScriptableObject> l = new List<ScriptableObject>(assets.sets.Values);
        l.Add(assets.payload);
        return l;
    }

    /// <summary>
    /// Anything that is neither a unit nor a tower is cast to PayloadSettings, so any other type
    /// throws InvalidCastException. The invariant culture prints 1.5 as "1.5" on every machine.
    /// </summary>
    static string Describe(ScriptableObject s)
    {
        UnitSettings u = s as UnitSettings;
        if (u != null)
            return string.Format(ci, "{0}: price {1} health {2} damage {3}-{4} speed {5}", u.unitKey, u.price, u.health, u.atackDamageMin, u.atackDamageMax, u.moveSpeed);
        TowerSettings t = s as TowerSettings;
        if (t != null)
            return string.Format(ci, "{0}: health {1} armor {2} income {3}", t.unitKey, t.health, t.armor, t.energyIncome);
        PayloadSettings p = (PayloadSettings)s;
        return string.Format(ci, "{0}: damage {1} radius {2} force {3}", p.name, p.exploadDamage, p.exploadRadius, p.exploadForce);
    }

    // ---- the buttons, the designer's changes and the developer's test objects ----

    static bool Do(string verb, string[] args)
    {
        if (Engine.activeScene == "network" && verb == "find-match")
        {
            // A click goes through the Button, so its onClick listeners run as for a player's
            // click.
            findMatch.OnPointerClick(new PointerEventData(EventSystem.current));
            return true;
        }
        // Every other verb works only in the battle; returning false leaves the verb to the other
        // handlers.
        if (Engine.activeScene != "netBattle")
            return false;
        switch (verb)
        {
            case "setting":
                // a designer's change of a unit, tower or payload setting (KEY FIELD VALUE), applied as the game does
                ScriptableObject s = args[0] == assets.payload.name ? assets.payload : (ScriptableObject)assets.sets[args[0]];
                Set(s, args[1], float.Parse(args[2], ci));
                if (s is UnitSettings)
                    ((UnitSettings)s).Apply();
                else if (s is TowerSettings)
                    ((TowerSettings)s).Apply();
                else
                    ((PayloadSettings)s).Apply();
                return true;
            case "test-spawn":
                spawnerTest.Spawn();
                return true;
            case "test-select":
                TestObj(args[0]).SelleecetToCtrl();
                return true;
            case "test-keys":
                Input.SetAxis("Horizontal", float.Parse(args[0], ci));
                Input.SetAxis("Vertical", float.Parse(args[1], ci));
                return true;
            case "test-text":
                TestSyncObj o = TestObj(args[0]);
                o.testText.text = args[1];
                o.testText.color = new Color(float.Parse(args[2], ci), float.Parse(args[3], ci), float.Parse(args[4], ci));
                spawnerTest.EvtAll();
                return true;
        }
        return false;
    }

    /// <summary>
    /// Searches the holder's children by net id. Every child needs a NetObject; an unknown id
    /// throws.
    /// </summary>
    static TestSyncObj TestObj(string netId)
    {
        foreach (Transform t in spawnerTest.holder)
            if (t.GetComponent<NetObject>().id == netId)
                return t.GetComponent<TestSyncObj>();
        throw new ArgumentException("no test object " + netId);
    }

    // ---- printing ----

    static void Status()
    {
        // Nothing is printed until SparksNet exists, that is, before the network scene is built.
        if (SparksNet.inst == null)
            return;
        SparksNet sn = SparksNet.inst;
        StringBuilder s = new StringBuilder();
        // The time is right-aligned in seven places, e.g. 3.5 prints as "   3.50s".
        s.AppendFormat(ci, "[{0,7:0.00}s] net {1} \"{2}\" rating {3} | ", Time.unscaledTime, sn.authenticated ? sn.myPlayer.playerId : "not signed in",
            sn.myPlayer.dispName, sn.myPlayer.globalRating);
        if (SparksNet.rt == null)
            s.Append("no session");
        else
            foreach (RTPlayerInfo p in SparksNet.rt.sessionInfo.playerList)
                s.AppendFormat(ci, "peer {0} {1} {2} | ", p.peerId, p.playerId, p.isOnline ? "online" : "offline");
        // spawnerTest and assets are set only by BuildBattle, so these parts are printed only in
        // the battle.
        if (Engine.activeScene == "netBattle")
        {
            foreach (Transform t in spawnerTest.holder)
            {
                TestSyncObj o = t.GetComponent<TestSyncObj>();
                s.AppendFormat(ci, "test {0} \"{1}\" {2} @{3:0.00},{4:0.00} | ", t.GetComponent<NetObject>().id, o.testText.text, o.testText.color,
                    t.position.x, t.position.y);
            }
            foreach (ScriptableObject so in Settings())
            {
                string d = Describe(so);
                // A setting is printed only if its description differs from the one stored at
                // build time or at the last status line.
                if (shownSettings[so] != d)
                    s.Append("\n  settings now ").Append(d);
                shownSettings[so] = d;
            }
        }
        Console.WriteLine(s.ToString());
    }
}
