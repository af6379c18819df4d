/*
 * Runs one real-time match over a GameSparksRT connection. StartSession sets up the session info,
 * a default spawner and the connection, after which incoming packets are told apart by op code.
 * Net objects are addressed by spawner name and id. Events go out when sent, while once every
 * update period the spawners' auto-updates are gathered into one unreliable packet. Ready and
 * restart each use a set of peers that fires once every player has called in, and the first game
 * result, local or received, ends the game on this side.
 */
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.RT;
using MessagePack;
using UnityEngine;

// Real-time session of a found match: net objects' events and auto-updates, ready, restart vote, game result
public class SparksRT : MonoBehaviour
{
    /// <summary>
    /// One object's state: the spawner name and object id find it on the receiver, and data is
    /// passed to its DataUpdatedEvt.
    /// </summary>
    [MessagePackObject]
    public class AutoUpdateClass
    {
        [Key("0")] public string spawnerKey;
        [Key("1")] public string netId;
        [Key("2")] public byte[] data;
    }

    [MessagePackObject]
    public class UpdaterClass
    {
        [Key("0")] public List<AutoUpdateClass> updates = new List<AutoUpdateClass>();
    }

    [MessagePackObject]
    public class EventClass
    {
        [Key("0")] public string spawnerKey;
        [Key("1")] public string netId;
        [Key("2")] public int evtIndex;
        [Key("3")] public byte[] data;
    }

    /// <summary>
    /// Op codes shared by both peers; OnPacket ignores a packet with any other code.
    /// </summary>
    const int opEvent = 1;
    const int opUpdate = 2;
    const int opReady = 3;
    const int opRestart = 4;
    const int opResult = 5;

    public RTSessionInfo sessionInfo;
    public NetSpawner defaultSpawner;
    public float updatePeriod = 0.1f;

    GameSparksRTUnity rtUnity;
    Dictionary<string, NetSpawner> spawners = new Dictionary<string, NetSpawner>();
    HashSet<int> readyPeers = new HashSet<int>();
    HashSet<int> restartVotes = new HashSet<int>();
    bool gameCompleted;
    float updateTimer;

    public void StartSession(MatchFoundMessage message)
    {
        sessionInfo = new RTSessionInfo();
        sessionInfo.SetRTSession(message);

        // Registered under the name default, the spawner objects such as WatchTowerCtrl reach
        // through defaultSpawner.
        defaultSpawner = gameObject.AddComponent<NetSpawner>();
        defaultSpawner.spawnerName = "default";
        AddSpawner(defaultSpawner);

        rtUnity = gameObject.AddComponent<GameSparksRTUnity>();
        rtUnity.Configure(message, OnPlayerConnect, OnPlayerDisconnect, OnReady, OnPacket);
        rtUnity.Connect();
    }

    public void AddSpawner(NetSpawner spawner)
    {
        spawners[spawner.spawnerName] = spawner;
    }

    public void RemoveSpawner(NetSpawner spawner)
    {
        NetSpawner known;
        // Removes only the registered instance, so removing a replaced spawner leaves its
        // successor in place.
        if (spawners.TryGetValue(spawner.spawnerName, out known) && known == spawner)
            spawners.Remove(spawner.spawnerName);
    }

    public NetObject GetRtObject(string spawnerKey, string netId)
    {
        NetSpawner spawner;
        if (spawnerKey == null || !spawners.TryGetValue(spawnerKey, out spawner) || spawner == null)
            return null;
        return spawner.GetNetObject(netId);
    }

    // an object the traffic is for, resolved by its spawner if it is not known yet
    NetObject FindRtObject(string spawnerKey, string netId, int senderPeer)
    {
        NetSpawner spawner;
        if (spawnerKey == null || !spawners.TryGetValue(spawnerKey, out spawner) || spawner == null)
        {
            Debug.LogWarning("Unknown net spawner " + spawnerKey);
            return null;
        }
        return spawner.ResolveObj(netId, senderPeer);
    }

    public void SendEvent(NetObject obj, int evtIndex, byte[] data, bool reliable)
    {
        EventClass evt = new EventClass { spawnerKey = obj.spawnerKey, netId = obj.id, evtIndex = evtIndex, data = data };
        Send(opEvent, MessagePackSerializer.Serialize(evt), reliable);
    }

    void Send(int opCode, byte[] data, bool reliable)
    {
        rtUnity.SendBytes(opCode, reliable ? GameSparksRT.DeliveryIntent.RELIABLE : GameSparksRT.DeliveryIntent.UNRELIABLE, data);
    }

    void Update()
    {
        // Unscaled time keeps updates going while the time scale is zero. Example: with a 0.1
        // period and 0.03 s frames, an update goes out every fourth frame.
        updateTimer -= Time.unscaledDeltaTime;
        if (updateTimer > 0)
            return;
        updateTimer = updatePeriod;

        UpdaterClass updater = new UpdaterClass();
        foreach (NetSpawner spawner in spawners.Values)
        {
            if (spawner != null)
                spawner.CollectUpdates(updater.updates);
        }
        // Nothing is sent when no spawner collected an update.
        if (updater.updates.Count > 0)
            Send(opUpdate, MessagePackSerializer.Serialize(updater), false);
    }

    void OnPacket(RTPacket packet)
    {
        switch (packet.OpCode)
        {
            case opEvent:
                {
                    // Events for an unknown spawner or object are dropped.
                    EventClass evt = MessagePackSerializer.Deserialize<EventClass>(packet.Payload);
                    NetObject obj = FindRtObject(evt.spawnerKey, evt.netId, packet.Sender);
                    if (obj != null)
                        obj.ReceiveEvent(evt.evtIndex, evt.data, packet.Sender);
                }
                break;
            case opUpdate:
                {
                    UpdaterClass updater = MessagePackSerializer.Deserialize<UpdaterClass>(packet.Payload);
                    foreach (AutoUpdateClass upd in updater.updates)
                    {
                        NetObject obj = FindRtObject(upd.spawnerKey, upd.netId, packet.Sender);
                        // Updates reach only objects with a DataUpdatedEvt listener; others are
                        // skipped.
                        if (obj != null && obj.DataUpdatedEvt != null)
                            obj.DataUpdatedEvt(upd.data);
                    }
                }
                break;
            case opReady:
                MarkReady(packet.Sender);
                break;
            case opRestart:
                MarkRestart(packet.Sender);
                break;
            case opResult:
                ApplyResult(MessagePackSerializer.Deserialize<int[]>(packet.Payload));
                break;
        }
    }

    int MyPeer()
    {
        return sessionInfo.myPlayer.peerId;
    }

    int MyTeamNum()
    {
        // Team 1 if this player is the first member of the second team, else team 0; the number
        // picks this side's entry in a result array.
        return sessionInfo.teams[1][0] == sessionInfo.myPlayer ? 1 : 0;
    }

    // true once every player of the session is in the set; the set is then cleared for the next round
    bool AllIn(HashSet<int> peers, int peer)
    {
        // Example with two players: the first peer makes the count 1 and returns false, and the
        // second makes it 2, clears the set and returns true. A repeated peer does not raise the
        // count.
        peers.Add(peer);
        if (peers.Count < sessionInfo.playerList.Count)
            return false;
        peers.Clear();
        return true;
    }

    public void PlayerReady()
    {
        Send(opReady, new byte[0], true);
        // Also counts this peer, so every player calling PlayerReady, local and remote, fills the
        // set.
        MarkReady(MyPeer());
    }

    void MarkReady(int peer)
    {
        if (AllIn(readyPeers, peer))
            BaseGameController.inst.AllPlayersReady();
    }

    public void VoteToRestart()
    {
        Send(opRestart, new byte[0], true);
        MarkRestart(MyPeer());
    }

    void MarkRestart(int peer)
    {
        if (AllIn(restartVotes, peer))
        {
            // Lets the new round report a result again.
            gameCompleted = false;
            BaseGameController.inst.Restart();
        }
    }

    // both peers see the tower fall; the first result ends the game on both
    public void GameComlete(TeamResult[] results)
    {
        int[] winResults = new int[results.Length];
        for (int i = 0; i < results.Length; i++)
            winResults[i] = results[i].winResult;
        // Only the first result of a game is sent, and ApplyResult then ignores later ones on this
        // side.
        if (!gameCompleted)
            Send(opResult, MessagePackSerializer.Serialize(winResults), true);
        ApplyResult(winResults);
    }

    void ApplyResult(int[] winResults)
    {
        if (gameCompleted)
            return;
        gameCompleted = true;
        // winResults is indexed by team number, so it needs entries for teams 0 and 1.
        int result = winResults[MyTeamNum()];
        BaseGameController.inst.GameOver(result);
    }

    public void CloseRTSession()
    {
        // rt is cleared only after disconnecting and closing, so a new FindMatch is allowed only
        // once this session is gone; the menu load comes last.
        rtUnity.Disconnect();
        sessionInfo.CloseSession();
        SparksNet.rt = null;
        Destroy(rtUnity);
        Destroy(defaultSpawner);
        Destroy(this);
        SceneLoader.inst.LoadMainMenu("ToMap");
    }

    void OnPlayerConnect(int peer)
    {
        RTPlayerInfo player = sessionInfo.GetPlayerByPeer(peer);
        if (player != null)
            player.isOnline = true;
        Debug.Log("Peer " + peer + " connected");
    }

    void OnPlayerDisconnect(int peer)
    {
        RTPlayerInfo player = sessionInfo.GetPlayerByPeer(peer);
        if (player != null)
            player.isOnline = false;
        Debug.Log("Peer " + peer + " left the session");
    }

    void OnReady(bool ready)
    {
        Debug.Log(ready ? "Real-time session ready" : "Real-time session closed");
    }
}
