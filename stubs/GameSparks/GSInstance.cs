// Stand-in for the GameSparks SDK type GameSparks.Core.GSInstance (a game server's SDK that is not rebuilt): one
// connection to the relay. Requests go out as JSON lines; responses and messages come back on a socket thread and
// are queued, then handed to the game on the main thread by Deliver (GameSparksUnity.Update).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GameSparks.Api.Messages;

namespace GameSparks.Core
{
    public class GSInstance
    {
        readonly ConcurrentQueue<GSData> inbox = new ConcurrentQueue<GSData>();
        readonly Dictionary<string, Action<GSData>> pending = new Dictionary<string, Action<GSData>>();
        TcpClient client;
        StreamWriter writer;
        int requestCount;

        public bool Available { get; private set; }
        public event Action<bool> GameSparksAvailable;

        internal bool Connected
        {
            get { return client != null; }
        }

        /// <summary>
        /// Here the connection is a plain TCP socket to GS.Host and GS.Port, with one JSON object
        /// per line in each direction, while the real GameSparks SDK reaches its servers over a
        /// WebSocket and authenticates with the game's API key and secret.
        /// </summary>
        public void Connect()
        {
            if (client != null)
                return;
            try
            {
                var tcp = new TcpClient(GS.Host, GS.Port);
                writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                client = tcp;
                var reader = new StreamReader(tcp.GetStream());
                inbox.Enqueue(Status(true));
                new Thread(() => Read(reader)) { IsBackground = true }.Start();
            }
            catch (SocketException)
            {
            }
        }

        static GSData Status(bool available)
        {
            return new GSData(new Dictionary<string, object> { { "@class", ".Available" }, { "available", available } });
        }

        void Read(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    inbox.Enqueue(GSData.Parse(line));
            }
            catch (IOException)
            {
            }
            inbox.Enqueue(Status(false));
        }

        internal void Send(Dictionary<string, object> request, Action<GSData> callback)
        {
            string id = (++requestCount).ToString();
            request["requestId"] = id;
            if (client != null)
            {
                try
                {
                    writer.WriteLine(new GSData(request).JSON);
                    pending[id] = callback;
                    return;
                }
                catch (IOException)
                {
                }
            }
            if (callback != null)
                callback(NotConnected());
        }

        static GSData NotConnected()
        {
            var error = new Dictionary<string, object> { { "connection", "NOT_CONNECTED" } };
            return new GSData(new Dictionary<string, object> { { "error", error } });
        }

        // Hands what arrived to the game: response callbacks, message listeners, availability.
        public void Deliver()
        {
            GSData msg;
            while (inbox.TryDequeue(out msg))
            {
                string requestId = msg.GetString("requestId");
                Action<GSData> callback;
                if (requestId != null && pending.TryGetValue(requestId, out callback))
                {
                    pending.Remove(requestId);
                    if (callback != null)
                        callback(msg);
                    continue;
                }
                switch (msg.GetString("@class"))
                {
                    case ".Available":
                        Available = msg.GetBoolean("available") == true;
                        if (!Available && client != null)
                        {
                            client.Close();
                            client = null;
                            // requests still waiting will get no answer
                            foreach (Action<GSData> waiting in new List<Action<GSData>>(pending.Values))
                                if (waiting != null)
                                    waiting(NotConnected());
                            pending.Clear();
                        }
                        if (GameSparksAvailable != null)
                            GameSparksAvailable(Available);
                        break;
                    case ".MatchFoundMessage":
                        if (MatchFoundMessage.Listener != null)
                            MatchFoundMessage.Listener(new MatchFoundMessage(msg));
                        break;
                }
            }
        }
    }
}
