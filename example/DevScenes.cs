// The developer's scenes "dev-SCRIPT": each holds a dev script with what its fields reference, as set up in the
// editor. The actions do what the editor does:
//   menu OBJECT ITEM        the script's [ContextMenu("ITEM")] method
//   set OBJECT FIELD VALUE  an inspector field (then OnValidate, as the inspector calls it)
//   move OBJECT X Y         drag the object in the scene view
//   draw OBJECT             the selected object's gizmos (OnDrawGizmosSelected), printed
//   click OBJECT            a click on the object's button
// The status line shows the scripts' public fields, as the inspector does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Assets;

/// <summary>
/// Builds the "dev-" scenes and the editor-like actions on them. The status line lists the public
/// fields of the scripts passed to Show.
/// </summary>
public static class DevScenes
{
    /// <summary>
    /// Holds the scripts whose fields the status prints. It is cleared before each dev scene is
    /// built.
    /// </summary>
    static readonly List<MonoBehaviour> shown = new List<MonoBehaviour>();
    /// <summary>
    /// An optional extra status line for the current dev scene. It is reset before each build.
    /// </summary>
    static Func<string> extra;
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static void Register()
    {
        // Do declines every verb outside a "dev-" scene, so other scenes' handlers still get their
        // verbs.
        Program.actionHandlers.Add(Do);
        Scene("PerfTest", PerfTestScene);
        Scene("CastPerfTest", () => Show(Go("CastPerfTest", null).AddComponent<CastPerfTest>()));
        Scene("SaveTest", SaveTestScene);
        Scene("DialogTest", DialogTestScene);
        Scene("RecUITest", RecUITestScene);
        Scene("SysActTest", SysActTestScene);
        Scene("SplineCurveTest", SplineScene);
        Scene("SettingsCurveTest", SettingsScene);
        Scene("NewBehaviourScript", NoiseScene);
        Scene("TestClass", TestClassScene);
        Scene("PoolTest", () => Show(Go("PoolTest", null).AddComponent<PoolTest>()));
        Scene("SHanimTest", () => Show(Go("SHanimTest", null).AddComponent<SHanimTest>()).anim = Go("Anim", null).AddComponent<Animator>());
    }

    static void Scene(string script, Action build)
    {
        // The reset must come before build. Otherwise the scripts and extra line of the previously
        // loaded dev scene would still print.
        Engine.RegisterScene("dev-" + script, () =>
        {
            shown.Clear();
            extra = null;
            build();
            // The status is hooked only after build, so it sees the full list of shown scripts.
            Program.sceneStatus = Status;
        });
    }

    /// <summary>
    /// Returns the script itself so a field can be assigned in the same expression.
    /// </summary>
    static T Show<T>(T script) where T : MonoBehaviour
    {
        shown.Add(script);
        return script;
    }

    // ---- scenes ----

    // Two watch towers of team 0 (as the battle's, pivot at the foot) and a unit's ground sensor, which counts the
    // team's watch towers as ground, on top of the second one. The unit carries PerfTest on its sensor.
    static void PerfTestScene()
    {
        WatchTowerCtrl[] towers = new WatchTowerCtrl[2];
        for (int i = 0; i < 2; i++)
        {
            // x = -4 + 8 * i puts the towers at x -4 and x 4.
            GameObject t = Go("WatchTower" + (i + 1), null, -4 + 8 * i);
            t.layer = Watch0;
            towers[i] = t.AddComponent<WatchTowerCtrl>();
            // A 2.2-high box centred 1.1 up spans from the foot (y 0) to y 2.2, so the pivot is at
            // the foot.
            towers[i].bodyCollider = Box(t, 0.8f, 2.2f, 0f, 1.1f, false);
        }
        // The unit stands at x 4, on the second tower, 0.02 under its top at 2.2.
        Sensor sensor = Sens(Go("Unit", null, 4, 2.18f).transform, "GroundSensor", 0f, 0f, 0.36f, 0.1f);
        // Adding Watch0 to the mask is what makes the team's watch towers count as ground.
        sensor.SetMask(Mask(Ground, Watch0));
        PerfTest test = Show(sensor.gameObject.AddComponent<PerfTest>());
        test.towers = towers;
        test.towSens = sensor;
        // The cast throws if the sensor's collider is not a BoxCollider2D.
        test.sensBox = (BoxCollider2D)sensor.coll;
        extra = () => "Sensor at " + Pos(sensor.transform.position);
    }

    // The game's save is made by a run of the menu on the same prefs file.
    static void SaveTestScene()
    {
        Show(Go("SaveTest", null).AddComponent<SaveTest>());
        extra = () =>
        {
            // The per-player key is "SaveData_" plus LastId. When LastId is unset, the device
            // identifier is used instead.
            string id = PlayerPrefs.GetString("LastId", SystemInfo.deviceUniqueIdentifier);
            return "PlayerPrefs: SaveData " + Has("SaveData") + ", SaveData_" + id + " " + Has("SaveData_" + id);
        };
    }

    static string Has(string key)
    {
        return PlayerPrefs.HasKey(key) ? "present" : "absent";
    }

    // The in-game dialog window (hidden until a dialog shows) and the script that previews a dialog file in it.
    static void DialogTestScene()
    {
        DialogWindow w = Go("DialogWindow", null).AddComponent<DialogWindow>();
        w.speakerText = Go("Speaker", w.transform).AddComponent<TextMeshProUGUI>();
        w.dialogText = Go("Text", w.transform).AddComponent<TextMeshProUGUI>();
        // Deactivated only after its texts are attached, so the status reads "hidden" until a
        // dialog shows it.
        w.gameObject.SetActive(false);
        Show(Go("DialogTest", null).AddComponent<DialogTest>()).dialogWindow = w;
        extra = () => "DialogWindow " + (w.gameObject.activeSelf ? "shown" : "hidden") + ": [" + w.speakerText.text + "] " + w.dialogText.text;
    }

    // The menu (profile and resource panel) with the test script: 100 gold to add, a price of 30 gold.
    static void RecUITestScene()
    {
        // This must run first, because the extra line reads MyResources.inst.
        MenuScene.Build();
        RecUITest test = Show(Go("RecUITest", null).AddComponent<RecUITest>());
        test.value = 100;
        test.price = new Price();
        test.price.value = 30;
        // resTexts index 0 is gold and index 1 is gems.
        extra = () => "Panel " + (MyResources.inst.panel.activeSelf ? "shown" : "hidden") + ": gold " + MyResources.inst.resTexts[0].text
            + ", gems " + MyResources.inst.resTexts[1].text;
    }

    static void SysActTestScene()
    {
        SysActTest target = Show(Go("Target", null).AddComponent<SysActTest>());
        for (int i = 1; i <= 2; i++)
            Show(Go("Sub" + i, null).AddComponent<SysActTest1>()).testTarget = target;
    }

    static void SplineScene()
    {
        SplineCurveTest test = Show(Go("Spline", null).AddComponent<SplineCurveTest>());
        test.points = new Vector2[] { new Vector2(0, 0), new Vector2(1, 2), new Vector2(3, 2), new Vector2(4, 0) };
        test.target = Go("Target", null, 6).transform;
        // The fields are set in code, so OnValidate is sent by hand, as the inspector would.
        // Unlike SetField's call, this one requires a receiver.
        test.SendMessage("OnValidate");
    }

    // The battle's AllArmy asset; the archer gets two more levels, as the project's asset holds its levels.
    static void SettingsScene()
    {
        AllArmySettings all = Make(BattleScene.army0, BattleScene.army1).allArmy;
        foreach (AllArmySettings.UnitRaces race in all.races)
            foreach (AllArmySettings.UnitPresets u in race.units)
                if (u.key == "Archer")
                    u.lvl = new[] { u.lvl[0], Level(u.lvl[0], 1, 45, 10), Level(u.lvl[0], 2, 58, 13) };
        Show(Go("SettingsCurveTest", null).AddComponent<SettingsCurveTest>()).allArmy = all;
    }

    static BaseSettings Level(BaseSettings first, int level, float health, float rangeDamageMax)
    {
        // Instantiate copies the asset, so the Set below leaves the first level untouched. Its
        // name becomes "<unitKey>_<level>".
        BaseSettings s = UnityEngine.Object.Instantiate(first);
        s.name = first.unitKey + "_" + level;
        Set(s, "level", level, "health", health, "rangeDamageMax", rangeDamageMax);
        return s;
    }

    // A tower's body that shakes when hit, and the script that shakes it for `time` seconds.
    static void NoiseScene()
    {
        // The body sits at local (0, 1) under a tower at x -6.
        GameObject body = Go("Body", Go("Tower", null, -6).transform, 0, 1);
        NewBehaviourScript test = Show(Go("Shaker", null).AddComponent<NewBehaviourScript>());
        test.testobj = body.AddComponent<PerlinNoisedObj>();
        test.testobj.frequency = 8.3f; // off the noise lattice at the whole seconds the status samples
        test.time = 1.5f;
        // Local position, so the shake reads as the offset from (0, 1).
        extra = () => "Body local " + Pos(body.transform.localPosition);
    }

    // A button wired to TestClass.Test.
    static void TestClassScene()
    {
        TestClass test = Show(Go("TestClass", null).AddComponent<TestClass>());
        Go("Button", null).AddComponent<Button>().onClick.AddListener(test.Test);
    }

    // ---- actions ----

    static readonly string[] verbs = { "menu", "set", "move", "draw", "click" };

    /// <summary>
    /// Returning true means the verb is consumed, even when the object is missing or the action
    /// throws.
    /// </summary>
    static bool Do(string verb, string[] args)
    {
        if (Engine.activeScene == null || !Engine.activeScene.StartsWith("dev-") || Array.IndexOf(verbs, verb) < 0)
            return false;
        GameObject go = args.Length > 0 ? GameObject.Find(args[0]) : null;
        if (go == null)
        {
            Console.WriteLine("  no such object");
            return true;
        }
        // Missing arguments, parse errors and a missing Button all throw here. They are logged,
        // not propagated.
        try
        {
            if (verb == "menu")
                Menu(go, args[1]);
            else if (verb == "set")
                SetField(go, args[1], args[2]);
            else if (verb == "move")
                go.transform.position = new Vector3(float.Parse(args[1], inv), float.Parse(args[2], inv), 0);
            else if (verb == "draw")
                Draw(go);
            else
                go.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        }
        catch (Exception e)
        {
            // Invoke wraps a script's exception in TargetInvocationException. It is unwrapped so
            // the log shows the script's own exception.
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
        return true;
    }

    /// <summary>
    /// The first [ContextMenu] item with this exact name wins, searching components in order.
    /// Non-public instance methods count; static ones do not. The method is called with no
    /// arguments.
    /// </summary>
    static void Menu(GameObject go, string item)
    {
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (ContextMenu cm in m.GetCustomAttributes(typeof(ContextMenu), true))
                    if (cm.menuItem == item)
                    {
                        m.Invoke(mb, null);
                        return;
                    }
        Console.WriteLine("  no menu item " + item);
    }

    /// <summary>
    /// The first component with a public field of this name wins. The text is converted to the
    /// field's type: strings as is, enums by name or number, anything else through Convert with
    /// invariant culture (e.g. "1.5" for a float). Types Convert cannot reach throw and are logged.
    /// </summary>
    static void SetField(GameObject go, string field, string value)
    {
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            FieldInfo f = mb.GetType().GetField(field);
            if (f == null)
                continue;
            object v;
            if (f.FieldType == typeof(string))
                v = value;
            else if (f.FieldType.IsEnum)
                v = Enum.Parse(f.FieldType, value);
            else
                v = Convert.ChangeType(value, f.FieldType, inv);
            f.SetValue(mb, v);
            // OnValidate goes to every script on the object. It is no error if none has it.
            go.SendMessage("OnValidate", SendMessageOptions.DontRequireReceiver);
            return;
        }
        Console.WriteLine("  no field " + field);
    }

    static void Draw(GameObject go)
    {
        // Recorded gizmos are cleared first, so only this call's shapes print. Spheres always
        // print before lines.
        Gizmos.lines.Clear();
        Gizmos.spheres.Clear();
        go.SendMessage("OnDrawGizmosSelected", SendMessageOptions.DontRequireReceiver);
        foreach (var s in Gizmos.spheres)
            Console.WriteLine("  sphere " + Pos(s.center) + " r " + s.radius.ToString(inv) + " " + s.color);
        foreach (var l in Gizmos.lines)
            Console.WriteLine("  line " + Pos(l.from) + " - " + Pos(l.to) + " " + l.color);
    }

    // ---- status ----

    static void Status()
    {
        foreach (MonoBehaviour mb in shown)
        {
            StringBuilder sb = new StringBuilder("  " + mb.name + "." + mb.GetType().Name + (mb.isActiveAndEnabled ? ":" : " (off):"));
            // DeclaredOnly leaves out fields inherited from base classes.
            foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                object v = f.GetValue(mb);
                // A null string prints as "" rather than None, the way an empty text box shows.
                sb.Append(" " + f.Name + "=" + (v == null && f.FieldType == typeof(string) ? "\"\"" : Value(v)));
            }
            Console.WriteLine(sb.ToString());
        }
        if (extra != null)
            Console.WriteLine("  " + extra());
    }

    static string Value(object v)
    {
        if (v is UnityEngine.Object || v == null)
            return (UnityEngine.Object)v == null ? "None" : ((UnityEngine.Object)v).name;
        if (v is Price)
            return ((Price)v).value + " " + ((Price)v).type;
        // Arrays and lists print their items recursively, e.g. "[Weak Soldier None]".
        if (v is IList)
        {
            List<string> items = new List<string>();
            foreach (object o in (IList)v)
                items.Add(Value(o));
            return "[" + string.Join(" ", items) + "]";
        }
        return Convert.ToString(v, inv);
    }

    static string Pos(Vector3 p)
    {
        // Values are rounded to 3 places, and adding 0.0 turns -0 into 0. For example, (1.23456,
        // -0.0002) prints as "(1.235, 0)".
        return string.Format(inv, "({0:0.###}, {1:0.###})", Math.Round(p.x, 3) + 0.0, Math.Round(p.y, 3) + 0.0);
    }
}
