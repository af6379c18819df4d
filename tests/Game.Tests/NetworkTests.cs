// A network battle between two example processes (the engine's state is global, so each player needs its own
// process): A starts the relay and plays the humans, B the orks. Both find a match and get ready; A lowers the orks'
// tower health (a settings change); both spawn a test object at the same moment and each sends its own a text and a
// colour; each spawns a unit; A's catapult shot (tried again in case the catapult was still loading) brings the orks'
// tower down; both vote to restart, then A leaves.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

public class NetworkTests : IClassFixture<NetworkTests.Match>
{
    public class Match
    {
        public readonly string a, b;

        public Match()
        {
            // Port 0 lets the system pick a free port. It is released again so A's relay can
            // listen on it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();
            string dir = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            Process pa = Start("--relay --port " + port + " --device player-a --prefs " + Path.Combine(dir, "a.prefs") + " --do \"3:find-match 5:ready "
                + "6:setting OrkTower health 5 7:test-spawn 8:test-text TestObj_1-0 hello 1 0 0 9:spawn 0 18:catapult -450 -450 21:catapult -450 -450 25:restart 28:quit\"");
            // A's first line is read before B starts, so B connects only once the relay is
            // listening.
            string first = pa.StandardOutput.ReadLine();
            Assert.StartsWith("relay: listening", first);
            Process pb = Start("--port " + port + " --device player-b --prefs " + Path.Combine(dir, "b.prefs")
                + " --army0 OrkTower,OrkWeak,OrkSoldier --do \"3:find-match 5:ready 7:test-spawn 9:spawn 0 10:test-text TestObj_2-0 bye 0 0 1 25:restart\"");
            // Both outputs are drained while the processes run, so a full pipe cannot stall a
            // player before it exits.
            System.Threading.Tasks.Task<string> outA = pa.StandardOutput.ReadToEndAsync(), outB = pb.StandardOutput.ReadToEndAsync();
            // Each player gets up to two minutes.
            Assert.True(pa.WaitForExit(120000) && pb.WaitForExit(120000), "the players did not finish");
            // The first line was already consumed above and is put back at the front of A's
            // output.
            a = first + "\n" + outA.Result;
            b = outB.Result;
        }

        /// <summary>
        /// Example.dll is run with dotnet from the test output folder. By default it runs the
        /// network scene for 31 s.
        /// </summary>
        internal static Process Start(string args, string scene = "network --seconds 31")
        {
            string example = Path.Combine(AppContext.BaseDirectory, "Example.dll");
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + example + "\" " + scene + " " + args);
            info.RedirectStandardOutput = true;
            info.UseShellExecute = false;
            return Process.Start(info);
        }
    }

    readonly Match match;

    public NetworkTests(Match match)
    {
        // The fixture plays the match once, and every test in this class checks the same two
        // outputs.
        this.match = match;
    }

    [Fact]
    public void NetObjectEventReachesTheSameObjectOnTheOtherPeer()
    {
        // each spawn event makes the test object on the other side under its own id; its text event gives it the text
        // and colour that its player sent
        foreach (string shown in new[] { "test TestObj_1-0 \"hello\" RGBA(1.000, 0.000, 0.000, 1.000)", "test TestObj_2-0 \"bye\" RGBA(0.000, 0.000, 1.000, 1.000)" })
        {
            Assert.Contains(shown, match.a);
            Assert.Contains(shown, match.b);
        }
    }

    [Fact]
    public void SpawnedUnitAppearsOnTheOtherSide()
    {
        Assert.Contains("spawned Weak 0 x1", match.a);
        Assert.Contains("spawned OrkWeak 0 x1", match.b);
        // Each side lists its own units after "you" and the other's after "enemy", so the same
        // unit must show from both sides.
        Assert.Matches(new Regex(@"you 1 Weak#0:\d+@\S+ \| enemy 1 OrkWeak#0:\d+@"), match.a);
        Assert.Matches(new Regex(@"you 1 OrkWeak#0:\d+@\S+ \| enemy 1 Weak#0:\d+@"), match.b);
    }

    [Fact]
    public void SettingsChangeIsAppliedOnTheOtherPeer()
    {
        // The trailing space keeps a value such as 50 from matching 5.
        Assert.Contains("settings now OrkTower: health 5 ", match.b);
        Assert.Contains("towers 5/5 ", match.b);
    }

    [Fact]
    public void TowerDownEndsTheGameOnBothWithOppositeResultsThenRestartAndLeave()
    {
        Assert.Contains("Win, coins:", match.a);
        Assert.DoesNotContain("Lose, coins:", match.a);
        Assert.Contains("Lose, coins:", match.b);
        Assert.DoesNotContain("Win, coins:", match.b);
        Assert.Contains("[Analytics] GameRestart", match.a);
        Assert.Contains("[Analytics] GameRestart", match.b);
        // A quits at 28 s, before the 31 s end, so B must report A leaving.
        Assert.Contains("Peer 1 left the session", match.b);
    }

    [Fact]
    public void TestObjectSpawnsWithoutASession()
    {
        // No match is sought: the netBattle scene runs 2 s with its own prefs file, and the test
        // spawn must log no error.
        Process p = Match.Start("--do \"1:test-spawn\" --prefs " + Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid() + ".prefs"), "netBattle --seconds 2");
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.Contains("> test-spawn", output);
        Assert.DoesNotContain("[Error]", output);
    }
}
