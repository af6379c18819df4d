// Stand-in for the GameSparks real-time SDK's Unity component GameSparksRTUnity (a game server's SDK that is not
// rebuilt): one peer of a real-time session on the relay, configured from a MatchFoundMessage. Reliable packets go
// over TCP, unreliable ones over UDP; what arrives is queued on the socket threads and handed to the callbacks on
// the main thread in Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.RT
{
    public class GameSparksRTUnity : MonoBehaviour
    {
        [NonSerialized] readonly ConcurrentQueue<GSData> inbox = new ConcurrentQueue<GSData>();
        [NonSerialized] string host, token;
        [NonSerialized] int port;
        [NonSerialized] Action<int> onPlayerConnect, onPlayerDisconnect;
        [NonSerialized] Action<bool> onReady;
        [NonSerialized] Action<RTPacket> onPacket;
        [NonSerialized] TcpClient tcp;
        [NonSerialized] StreamWriter writer;
        [NonSerialized] UdpClient udp;

        public void Configure(MatchFoundMessage message, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect, Action<bool> onReady, Action<RTPacket> onPacket)
        {
            host = message.Host;
            port = message.Port ?? -1;
            token = message.AccessToken;
            this.onPlayerConnect = onPlayerConnect;
            this.onPlayerDisconnect = onPlayerDisconnect;
            this.onReady = onReady;
            this.onPacket = onPacket;
        }

        /// <summary>
        /// This stub speaks JSON text to the relay, one object per TCP line or per UDP datagram,
        /// with the access token in each; the real real-time SDK uses its own binary packet format
        /// instead.
        /// </summary>
        public void Connect()
        {
            try
            {
                tcp = new TcpClient(host, port);
                writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
                udp = new UdpClient();
                udp.Connect(host, port);
                var reader = new StreamReader(tcp.GetStream());
                new Thread(() => ReadTcp(reader)) { IsBackground = true }.Start();
                new Thread(ReadUdp) { IsBackground = true }.Start();
                Write(Frame(".RTConnect"));
                // the first datagram tells the relay this peer's UDP address
                SendUdp(Frame(".RTConnect"));
            }
            catch (SocketException)
            {
                Disconnect();
                inbox.Enqueue(new GSData(new Dictionary<string, object> { { "@class", ".RTClosed" } }));
            }
        }

        public void Disconnect()
        {
            if (tcp != null)
                tcp.Close();
            if (udp != null)
                udp.Close();
            tcp = null;
            udp = null;
        }

        /// <summary>
        /// Unlike the real SDK, whose send methods also take target peer ids, this one takes none,
        /// so the frame names no recipients; it also returns silently while no TCP connection is
        /// open.
        /// </summary>
        public void SendBytes(int opCode, GameSparksRT.DeliveryIntent intent, byte[] data)
        {
            if (tcp == null)
                return;
            Dictionary<string, object> frame = Frame(".RTPacket");
            frame["opCode"] = opCode;
            frame["data"] = data ?? new byte[0];
            if (intent == GameSparksRT.DeliveryIntent.RELIABLE)
                Write(frame);
            else
                SendUdp(frame);
        }

        Dictionary<string, object> Frame(string type)
        {
            return new Dictionary<string, object> { { "@class", type }, { "accessToken", token } };
        }

        void Write(Dictionary<string, object> frame)
        {
            try
            {
                writer.WriteLine(new GSData(frame).JSON);
            }
            catch (IOException)
            {
            }
        }

        void SendUdp(Dictionary<string, object> frame)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(new GSData(frame).JSON);
            try
            {
                udp.Send(bytes, bytes.Length);
            }
            catch (SocketException)
            {
            }
        }

        void ReadTcp(StreamReader reader)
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
            catch (ObjectDisposedException)
            {
            }
            inbox.Enqueue(new GSData(new Dictionary<string, object> { { "@class", ".RTClosed" } }));
        }

        void ReadUdp()
        {
            UdpClient client = udp;
            try
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] datagram = client.Receive(ref from);
                    if (datagram.Length == 0)
                        break;
                    inbox.Enqueue(GSData.Parse(System.Text.Encoding.UTF8.GetString(datagram)));
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        void Update()
        {
            GSData msg;
            while (inbox.TryDequeue(out msg))
            {
                int peer = msg.GetInt("peerId") ?? -1;
                switch (msg.GetString("@class"))
                {
                    case ".RTReady":
                        onReady(true);
                        break;
                    case ".RTClosed":
                        onReady(false);
                        break;
                    case ".RTPlayerConnect":
                        onPlayerConnect(peer);
                        break;
                    case ".RTPlayerDisconnect":
                        onPlayerDisconnect(peer);
                        break;
                    case ".RTPacket":
                        onPacket(new RTPacket(msg.GetInt("opCode") ?? 0, msg.GetInt("sender") ?? 0, Convert.FromBase64String(msg.GetString("data"))));
                        break;
                }
            }
        }

        void OnDestroy()
        {
            if (tcp != null)
                Disconnect();
        }
    }
}
