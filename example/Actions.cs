// The player's actions: each is the call that the scene's button or pointer would make: a click is the button's
// OnPointerClick, a touch or drag is a PointerEventData handed to the handler under the pointer.
//   ready, pause, resume, restart, quit, next: the buttons; spawn SLOT: the spawner slot's button (0 to 4);
//   tap X Y: a touch on the field at the world point (X, Y); drag DX: a drag on the field of DX screen pixels;
//   catapult DX DY: a drag on the player's catapult launcher by (DX, DY) screen pixels, held for 1.5 s, then the
//   release.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Actions
{
    static readonly CultureInfo ci = CultureInfo.InvariantCulture;
    static bool resultShown;
    // The catapult drag waiting for its release, and when.
    static System.Action release;
    static float releaseAt;
    static readonly HashSet<Transform> blasts = new HashSet<Transform>();
    static readonly Dictionary<Component, float> health = new Dictionary<Component, float>();
    static readonly string[] verbs = { "ready", "pause", "resume", "restart", "quit", "next", "spawn", "tap", "drag", "catapult" };

    public static bool Do(string verb, string[] args)
    {
        Battle b = BattleScene.current;
        if (System.Array.IndexOf(verbs, verb) < 0)
            return false;
        if (b == null || b.gc == null)
        {
            Print("  no battle in this scene");
            return true;
        }
        switch (verb)
        {
            case "ready": Click(b.ready); return true;
            case "pause": Click(b.pause); return true;
            case "resume": Click(b.resume); return true;
            case "restart": Click(b.restart); return true;
            case "quit": Click(b.quit); return true;
            case "next": Click(b.next); return true;
            case "spawn": Spawn(b, int.Parse(args[0], ci)); return true;
            case "tap": Tap(b, F(args[0]), F(args[1])); return true;
            case "drag": Drag(b, F(args[0])); return true;
            default: Catapult(b, F(args[0]), F(args[1])); return true;
        }
    }

    static float F(string s)
    {
        return float.Parse(s, ci);
    }

    static void Print(string s)
    {
        System.Console.WriteLine(s);
    }

    static void Click(Button button)
    {
        if (!button.isActiveAndEnabled)
            Print("  button " + button.name + " is not shown");
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // Clicks the slot's button; says what the game did with it.
    static void Spawn(Battle b, int slot)
    {
        Team me = b.gc.myTeam;
        float energy = me.energy;
        int units = me.units.Count, declines = b.ui.unitSpawnerUi.battery.declineCount;
        Click(b.spawn[slot]);
        if (me.units.Count > units)
            Print(string.Format(ci, "  spawned {0} x{1}, energy {2:0.0} -> {3:0.0}", me.units[me.units.Count - 1].name, me.units.Count - units, energy, me.energy));
        else if (b.ui.unitSpawnerUi.battery.declineCount > declines)
            Print(string.Format(ci, "  refused: energy {0:0.0}, the battery declines", energy));
        else
            Print("  refused: slot cooling down, locked or empty");
    }

    static PointerEventData Pointer(Battle b, Vector2 screen)
    {
        return new PointerEventData(EventSystem.current) { position = screen, pressPosition = screen, enterEventCamera = b.field.eventCamera };
    }

    // A touch on the field at a world point: pointer down, then the click when it lifts.
    static void Tap(Battle b, float x, float y)
    {
        PointerEventData e = Pointer(b, b.field.eventCamera.WorldToScreenPoint(new Vector3(x, y)));
        b.field.OnPointerDown(e);
        b.field.OnPointerClick(e);
        StringBuilder s = new StringBuilder();
        foreach (UnitController u in b.gc.myTeam.units)
            if (u.rb.velocity.y > 1f)
                s.Append(" " + u.name);
        Print("  jumping:" + (s.Length > 0 ? s.ToString() : " none"));
    }

    // A horizontal drag on the field of dx screen pixels.
    static void Drag(Battle b, float dx)
    {
        Vector2 from = new Vector2(Screen.width / 2f, Screen.height / 2f), to = from + new Vector2(dx, 0f);
        b.field.OnInitializePotentialDrag(Pointer(b, from));
        PointerEventData e = Pointer(b, to);
        e.delta = to - from;
        b.field.OnDrag(e);
        b.field.OnEndDrag(e);
    }

    // A drag on the player's catapult launcher by (dx, dy) screen pixels, held for 1.5 s (the camera widens for the
    // aim), then the release.
    static void Catapult(Battle b, float dx, float dy)
    {
        CatapultLauncher l = b.gc.myTeam.tower.GetComponentInChildren<CatapultLauncher>(true);
        if (!l.isActiveAndEnabled)
        {
            Print("  the launcher is not shown");
            return;
        }
        Vector2 from = b.field.eventCamera.WorldToScreenPoint(l.transform.position), to = from + new Vector2(dx, dy);
        l.OnInitializePotentialDrag(Pointer(b, from));
        l.OnDrag(Pointer(b, to));
        releaseAt = Time.unscaledTime + 1.5f;
        release = () =>
        {
            // a launcher gone with its scene gets no release
            if (l == null)
                return;
            l.OnEndDrag(Pointer(b, to));
            Print(string.Format(ci, "[{0,7:0.00}s] catapult released: ", Time.unscaledTime) + (l.catapult.launching ? "launched"
                : "did not launch (payload " + (l.catapult.payload != null ? "loaded)" : "not loaded)")));
        };
    }

    // Each frame: blasts as they happen and the win/lose panel when it shows.
    public static void Frame()
    {
        Battle b = BattleScene.current;
        if (release != null && Time.unscaledTime >= releaseAt - 1e-4f)
        {
            System.Action r = release;
            release = null;
            r();
        }
        if (b == null || b.pool == null || b.gc == null)
            return;
        Transform holder = b.pool.transform.Find("Explosion_holder");
        foreach (Transform fx in holder)
        {
            if (fx.gameObject.activeSelf && blasts.Add(fx))
                Print(string.Format(ci, "[{0,7:0.00}s] explosion at ({1:0.0}, {2:0.0}), hit:{3}", Time.unscaledTime, fx.position.x, fx.position.y, Hurt()));
            else if (!fx.gameObject.activeSelf)
                blasts.Remove(fx);
        }
        health.Clear();
        foreach (Team t in new[] { b.gc.myTeam, b.gc.enemyTeam })
        {
            if (t == null)
                continue;
            health[t.tower] = t.tower.actHealth;
            foreach (UnitController u in t.units)
                health[u] = u.actHealth;
        }
        WinLoseWindow wl = b.ui.winLose;
        if (wl.gameObject.activeSelf && !resultShown)
            Print(string.Format(ci, "[{0,7:0.00}s] result: {1}, coins {2}", Time.unscaledTime, wl.result > 0 ? "WIN" : "LOSE", wl.coins));
        resultShown = wl.gameObject.activeSelf;
    }

    // What lost health since the last frame.
    static string Hurt()
    {
        StringBuilder s = new StringBuilder();
        foreach (KeyValuePair<Component, float> h in health)
        {
            float now = h.Key is UnitController ? ((UnitController)h.Key).actHealth : ((BaseTower)h.Key).actHealth;
            if (h.Key != null && now < h.Value)
                s.Append(string.Format(ci, " {0} {1:0}->{2:0}", h.Key.name, h.Value, now));
        }
        return s.Length > 0 ? s.ToString() : " nothing";
    }

    // One status line a second: game time, energy, each team's units (name:health@x, ^ on a watch tower), towers,
    // coins, catapult and camera.
    public static void Status()
    {
        Battle b = BattleScene.current;
        if (b == null || b.gc == null || b.gc.myTeam == null)
            return;
        Team me = b.gc.myTeam, enemy = b.gc.enemyTeam;
        Catapult cat = me.tower.catapult;
        Vector3 cam = Camera.main.transform.position;
        Print(string.Format(ci, "[{0,7:0.00}s] t={1:0.0} x{19:0.#} energy {2:0}/{3:0} | you {4}| enemy {5}| towers {6:0}/{7:0} {8:0}/{9:0} | coins {10}:{11} (spawned {12}, at towers {16}:{17}) | shots {18} | catapult {13} | cam {14:0.0},{15:0.0} size {20:0.00}",
            Time.unscaledTime, Time.time, me.energy, me.actMaxEnergy, Units(me), Units(enemy), me.tower.actHealth, me.tower.settings.health,
            enemy.tower.actHealth, enemy.tower.settings.health, me.collectedCoinsValue, enemy.collectedCoinsValue, b.coins[0].spawnNum + b.coins[1].spawnNum,
            cat.launching ? "firing" : cat.actCooldown > 0 ? cat.actCooldown.ToString("0.0", ci) + "s" : cat.payload != null ? "loaded" : "empty", cam.x, cam.y, Sign(me), Sign(enemy), Shots(b), Time.timeScale,
            Camera.main.orthographicSize));
    }

    // Projectiles and spells in flight.
    static int Shots(Battle b)
    {
        int n = 0;
        foreach (string key in new[] { "Arrow", "Stone", "Lance", "DragonBall", "DruidMagic", "ShamanMagic", "WizardLightning", "WizardFireBall" })
            foreach (Transform t in b.pool.transform.Find(key + "_holder"))
                n += t.gameObject.activeSelf ? 1 : 0;
        return n;
    }

    static string Sign(Team t)
    {
        return t.tower.coinCountSign != null ? t.tower.coinCountSign.text : "0";
    }

    static string Units(Team t)
    {
        StringBuilder s = new StringBuilder();
        s.Append(t.units.Count).Append(' ');
        foreach (UnitController u in t.units)
            s.Append(u.name.Replace(' ', '#')).Append(':').Append(u.actHealth.ToString("0", ci))
                .Append('@').Append(u.transform.position.x.ToString("0.0", ci)).Append(u.lockUnit ? "^ " : " ");
        return s.ToString();
    }
}
