// The example: does the engine's part. It registers the scene builders, loads the scene named on the command
// line, runs the player loop and feeds the player's timed actions.
//   dotnet run --project example -- SCENE [--seconds N] [--seed N] [--prefs PATH] [--device ID] [--relay] [--port N]
//     [--do "T:ACTION ..."] [--ai0 AI] [--ai1 AI] [--army0 KEYS] [--army1 KEYS]
// --ai0/--ai1 set the AI of the player's side (none unless set) and of the enemy (general unless set): general, random
// or none; --army0/--army1 a battle army: a tower key and up to five unit keys, comma separated.
// --device sets this player's device id (3 characters or more: the game keys its saves with the first three),
// --port the game server's port, --relay starts the server in this process.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    // The actions and status lines of the scenes that add their own beside the battle's (Actions.Do, Actions.Status).
    public static readonly List<Func<string, string[], bool>> actionHandlers = new List<Func<string, string[], bool>>();
    public static System.Action sceneStatus;
    // A player of a network game runs in wall time, as the other player does.
    public static bool wallTime;

    static bool Do(string verb, string[] args)
    {
        if (Actions.Do(verb, args))
            return true;
        foreach (Func<string, string[], bool> handler in actionHandlers)
            if (handler(verb, args))
                return true;
        return false;
    }

    public static int Main(string[] args)
    {
        Options opt = Options.Parse(args);
        if (opt == null)
        {
            Console.WriteLine("usage: SCENE [--seconds N] [--seed N] [--prefs PATH] [--device ID] [--relay] [--port N] [--do \"T:ACTION ...\"] [--ai0|--ai1 general|random|none] [--army0|--army1 Tower,Weak,...]");
            return 2;
        }
        Scenes.RegisterAll();
        if (!new List<string>(Engine.SceneNames).Contains(opt.scene))
        {
            Console.WriteLine("Unknown scene '" + opt.scene + "'. Known scenes: " + string.Join(", ", Engine.SceneNames));
            return 1;
        }
        BattleScene.ai0 = opt.ai[0];
        BattleScene.ai1 = opt.ai[1];
        if (opt.armies[0] != null)
            BattleScene.army0 = opt.armies[0];
        if (opt.armies[1] != null)
            BattleScene.army1 = opt.armies[1];
        UnityEngine.Random.InitState(opt.seed);
        if (opt.prefs != null)
            PlayerPrefs.filePath = opt.prefs;
        if (opt.device != null)
            SystemInfo.deviceUniqueIdentifier = opt.device;
        if (opt.port > 0)
            GameSparks.Core.GS.Port = opt.port;
        if (opt.relay)
            GameSparks.GSRelay.Start(GameSparks.Core.GS.Host, GameSparks.Core.GS.Port);
        Engine.LoadScene(opt.scene);
        Run(opt);
        Engine.Quit();
        return 0;
    }

    static void Run(Options opt)
    {
        int next = 0;
        float nextStatus = 1f;
        float end = opt.seconds;
        System.Diagnostics.Stopwatch wall = System.Diagnostics.Stopwatch.StartNew();
        while (Time.unscaledTime < end - Engine.frameTime * 0.5f)
        {
            Engine.Step();
            int ahead = (int)(Time.unscaledTime * 1000f - wall.ElapsedMilliseconds);
            if (wallTime && ahead > 0)
                System.Threading.Thread.Sleep(ahead);
            Actions.Frame();
            while (next < opt.actions.Count && opt.actions[next].time <= Time.unscaledTime + 1e-4f)
            {
                TimedAction a = opt.actions[next++];
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00}s] > {1}", Time.unscaledTime, a.text));
                try
                {
                    if (!Do(a.verb, a.args))
                        Console.WriteLine("  unknown action: " + a.verb);
                }
                catch (Exception e)
                {
                    // as in Unity, an exception in a button's handler is logged and the game goes on
                    Debug.LogException(e);
                }
            }
            if (Time.unscaledTime >= nextStatus - 1e-4f)
            {
                nextStatus += 1f;
                Actions.Status();
                if (sceneStatus != null)
                    sceneStatus();
            }
        }
    }

    public class TimedAction
    {
        public float time;
        public string verb;
        public string[] args;
        public string text;
    }

    class Options
    {
        public string scene;
        public float seconds = 10f;
        public int seed;
        public string prefs;
        public string device;
        public bool relay;
        public int port;
        public List<TimedAction> actions = new List<TimedAction>();
        public string[] ai = { null, "general" };
        public string[][] armies = new string[2][];

        public static Options Parse(string[] args)
        {
            if (args.Length == 0)
                return null;
            Options o = new Options();
            o.scene = args[0];
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                    o.seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--seed" && i + 1 < args.Length)
                    o.seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--prefs" && i + 1 < args.Length)
                    o.prefs = args[++i];
                else if (args[i] == "--device" && i + 1 < args.Length)
                    o.device = args[++i];
                else if (args[i] == "--relay")
                    o.relay = true;
                else if (args[i] == "--port" && i + 1 < args.Length)
                    o.port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--do" && i + 1 < args.Length)
                    o.AddActions(args[++i]);
                else if ((args[i] == "--ai0" || args[i] == "--ai1") && i + 1 < args.Length && Array.IndexOf(new[] { "general", "random", "none" }, args[i + 1]) >= 0)
                    o.ai[args[i][4] - '0'] = args[++i] == "none" ? null : args[i];
                else if ((args[i] == "--army0" || args[i] == "--army1") && i + 1 < args.Length)
                    o.armies[args[i][6] - '0'] = args[++i].Split(',');
                else
                    return null;
            }
            o.actions.Sort((a, b) => a.time.CompareTo(b.time));
            return o;
        }

        // "2:ready 3:spawn 0 5.5:tap 4 -2": each action starts with its time in seconds and a colon.
        void AddActions(string text)
        {
            TimedAction current = null;
            List<string> words = new List<string>();
            foreach (string w in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = w.IndexOf(':');
                float t;
                if (colon > 0 && float.TryParse(w.Substring(0, colon), NumberStyles.Float, CultureInfo.InvariantCulture, out t))
                {
                    Close(current, words);
                    current = new TimedAction();
                    current.time = t;
                    words.Clear();
                    words.Add(w.Substring(colon + 1));
                }
                else if (current != null)
                {
                    words.Add(w);
                }
            }
            Close(current, words);
        }

        void Close(TimedAction a, List<string> words)
        {
            if (a == null || words.Count == 0)
                return;
            a.verb = words[0];
            a.args = words.GetRange(1, words.Count - 1).ToArray();
            a.text = string.Join(" ", words);
            actions.Add(a);
        }
    }
}
