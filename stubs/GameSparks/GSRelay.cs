// Stand-in for the GameSparks server (a game's server, not rebuilt): a small relay on this machine. It signs a device
// in (device id -> player id and display name), keeps the player data the game sends (LogEvent SET_PLAYER, read
// back with GET_PLAYER), pairs the first two players who ask for a match into a MatchFoundMessage, and passes the
// real-time packets between the peers of a match: reliable ones over TCP, unreliable ones over UDP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameSparks.Core;

namespace GameSparks
{
    public class GSRelay
    {
        class Conn
        {
            public StreamWriter writer;
            public Player player;
            public Peer peer;

            public void Send(Dictionary<string, object> frame)
            {
                try
                {
                    writer.WriteLine(new GSData(frame).JSON);
                }
                catch (IOException)
                {
                }
            }
        }

        class Player
        {
            public string id;
            public Dictionary<string, object> data;
            public Conn conn;
        }

        class Peer
        {
            public int id;
            public Player player;
            public List<Peer> match;
            public Conn rt;
            public IPEndPoint udp;
        }

        readonly object sync = new object();
        readonly string host;
        readonly int port;
        readonly TcpListener listener;
        readonly UdpClient udp;
        readonly Dictionary<string, Player> devices = new Dictionary<string, Player>();
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly Dictionary<string, Peer> tokens = new Dictionary<string, Peer>();
        Player waiting;
        Dictionary<string, object> waitingMatchData;
        int matchCount;

        GSRelay(string host, int port)
        {
            this.host = host;
            this.port = port;
            listener = new TcpListener(IPAddress.Parse(host), port);
            listener.Start();
            udp = new UdpClient(new IPEndPoint(IPAddress.Parse(host), port));
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(ReceiveUdp) { IsBackground = true }.Start();
            Console.WriteLine("relay: listening on " + host + ":" + port);
        }

        public static GSRelay Start(string host, int port)
        {
            return new GSRelay(host, port);
        }

        void Accept()
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient tcp)
        {
            var conn = new Conn { writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
            var reader = new StreamReader(tcp.GetStream());
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    GSData frame = GSData.Parse(line);
                    lock (sync)
                        Handle(conn, frame);
                }
            }
            catch (IOException)
            {
            }
            lock (sync)
                Closed(conn);
            tcp.Close();
        }

        void ReceiveUdp()
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] bytes;
                try
                {
                    bytes = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                GSData frame = GSData.Parse(Encoding.UTF8.GetString(bytes));
                lock (sync)
                {
                    Peer peer;
                    if (tokens.TryGetValue(frame.GetString("accessToken") ?? "", out peer))
                    {
                        peer.udp = from;
                        if (frame.GetInt("opCode") != null)
                            Relay(peer, frame, false);
                    }
                }
            }
        }

        void Handle(Conn conn, GSData frame)
        {
            string type = frame.GetString("@class");
            if (type == ".RTConnect")
            {
                RTConnect(conn, frame);
                return;
            }
            if (type == ".RTPacket")
            {
                if (conn.peer != null)
                    Relay(conn.peer, frame, true);
                return;
            }
            var reply = new Dictionary<string, object> { { "@class", type.Replace("Request", "Response") }, { "requestId", frame.GetString("requestId") } };
            if (type == ".DeviceAuthenticationRequest")
                Authenticate(conn, frame, reply);
            else if (conn.player == null)
                reply["error"] = Data("authentication", "NOT_AUTHORIZED");
            else if (type == ".LogEventRequest")
                LogEvent(conn.player, frame, reply);
            else if (type != ".MatchmakingRequest")
                reply["error"] = Data("@class", "UNKNOWN");
            conn.Send(reply);
            if (type == ".MatchmakingRequest" && !reply.ContainsKey("error"))
                Matchmaking(conn.player, frame);
        }

        static Dictionary<string, object> Data(string key, object value)
        {
            return new Dictionary<string, object> { { key, value } };
        }

        void Authenticate(Conn conn, GSData frame, Dictionary<string, object> reply)
        {
            string device = frame.GetString("deviceId");
            if (string.IsNullOrEmpty(device))
            {
                reply["error"] = Data("deviceId", "REQUIRED");
                return;
            }
            Player player;
            if (!devices.TryGetValue(device, out player))
            {
                player = new Player { id = "player" + (players.Count + 1) };
                player.data = Data("dispName", frame.GetString("displayName") ?? player.id);
                devices[device] = player;
                players[player.id] = player;
            }
            player.conn = conn;
            conn.player = player;
            reply["userId"] = player.id;
            reply["displayName"] = player.data["dispName"];
            var script = Data("player", player.data);
            script["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            reply["scriptData"] = script;
            Console.WriteLine("relay: " + player.id + " signed in");
        }

        void LogEvent(Player player, GSData frame, Dictionary<string, object> reply)
        {
            string key = frame.GetString("eventKey");
            Player other;
            if (key == "SET_PLAYER")
            {
                foreach (KeyValuePair<string, object> kv in frame.BaseData)
                    if (kv.Key != "@class" && kv.Key != "requestId" && kv.Key != "eventKey")
                        player.data[kv.Key] = kv.Value;
                reply["scriptData"] = Data("player", player.data);
            }
            else if (key == "GET_PLAYER" && players.TryGetValue(frame.GetString("playerId") ?? "", out other))
                reply["scriptData"] = Data("player", other.data);
            else
                reply["error"] = Data("eventKey", "UNKNOWN");
        }

        /// <summary>
        /// Pairs whoever asked first with the next player to ask, whatever matchShortCode or skill
        /// the request carries, unlike GameSparks, which forms matches by the match configuration
        /// named in matchShortCode and by skill.
        /// </summary>
        void Matchmaking(Player player, GSData frame)
        {
            if (waiting == null || waiting == player)
            {
                waiting = player;
                GSData matchData = frame.GetGSData("matchData");
                waitingMatchData = matchData == null ? new Dictionary<string, object>() : matchData.BaseData;
                return;
            }
            var match = new List<Peer> { new Peer { id = 1, player = waiting }, new Peer { id = 2, player = player } };
            waiting = null;
            string matchId = "match" + (++matchCount);
            var participants = new List<object>();
            foreach (Peer peer in match)
            {
                peer.match = match;
                var p = Data("id", peer.player.id);
                p["displayName"] = peer.player.data["dispName"];
                p["peerId"] = peer.id;
                p["online"] = true;
                p["participantData"] = peer.player.data;
                participants.Add(p);
            }
            var data = Data("matchData", waitingMatchData);
            data["TeamA"] = new List<string> { match[0].player.id };
            data["TeamB"] = new List<string> { match[1].player.id };
            foreach (Peer peer in match)
            {
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = peer;
                var msg = Data("@class", ".MatchFoundMessage");
                msg["matchId"] = matchId;
                msg["host"] = host;
                msg["port"] = port;
                msg["accessToken"] = token;
                msg["matchData"] = data;
                msg["participants"] = participants;
                peer.player.conn.Send(msg);
            }
            Console.WriteLine("relay: " + matchId + ": " + match[0].player.id + " vs " + match[1].player.id);
        }

        void RTConnect(Conn conn, GSData frame)
        {
            Peer peer;
            if (!tokens.TryGetValue(frame.GetString("accessToken") ?? "", out peer))
                return;
            peer.rt = conn;
            conn.peer = peer;
            conn.Send(new Dictionary<string, object> { { "@class", ".RTReady" }, { "peerId", peer.id } });
            foreach (Peer other in peer.match)
            {
                if (other == peer || other.rt == null)
                    continue;
                other.rt.Send(new Dictionary<string, object> { { "@class", ".RTPlayerConnect" }, { "peerId", peer.id } });
                conn.Send(new Dictionary<string, object> { { "@class", ".RTPlayerConnect" }, { "peerId", other.id } });
            }
        }

        void Relay(Peer from, GSData frame, bool reliable)
        {
            var packet = Data("@class", ".RTPacket");
            packet["opCode"] = frame.GetInt("opCode");
            packet["sender"] = from.id;
            packet["data"] = frame.GetString("data");
            byte[] datagram = Encoding.UTF8.GetBytes(new GSData(packet).JSON);
            foreach (Peer other in from.match)
            {
                if (other == from || other.rt == null)
                    continue;
                if (!reliable && other.udp != null)
                    udp.Send(datagram, datagram.Length, other.udp);
                else
                    other.rt.Send(packet);
            }
        }

        void Closed(Conn conn)
        {
            Peer peer = conn.peer;
            if (peer != null)
            {
                peer.rt = null;
                peer.udp = null;
                foreach (Peer other in peer.match)
                    if (other.rt != null)
                        other.rt.Send(new Dictionary<string, object> { { "@class", ".RTPlayerDisconnect" }, { "peerId", peer.id } });
            }
            if (conn.player != null && conn.player.conn == conn)
            {
                conn.player.conn = null;
                if (waiting == conn.player)
                    waiting = null;
            }
        }
    }
}
