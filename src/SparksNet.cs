/*
 * Keeps one persistent connection object that signs the device in when the GameSparks service
 * reports it is available. It loads the server's copy of the profile into myPlayer and reconciles
 * it with the local profile. Profile writes go through SavePlayer, which sends a SET_PLAYER event
 * with the chests attached and reads the returned profile back into myPlayer. Matchmaking requests
 * a one-to-one duel by rating. When the service announces a match, a SparksRT component is added,
 * stored in the static rt, and the match's scene is loaded. Armies and chests travel as Base64
 * MessagePack strings.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using MessagePack;
using MessagePack.Resolvers;
using UnityEngine;

// Connection to the game server: sign in, online profile, leaderboard, match making
public class SparksNet : MonoBehaviour
{
    public static SparksNet inst;
    public static SparksRT rt;

    [Header("Match")]
    public string matchShortCode = "duel";
    public GameInfo netBattle;

    [Space(5)]
    public MyPlayerInfo myPlayer = new MyPlayerInfo();
    public bool authenticated;

    long serverTimeOffset;

    void Awake()
    {
        // A second copy, such as one in a reloaded scene, destroys itself before subscribing, so
        // the service events are handled by one instance.
        if (inst != null && inst != this)
        {
            Destroy(gameObject);
            return;
        }
        inst = this;
        DontDestroyOnLoad(gameObject);
        // Runs before the service events are subscribed, so the serializer is set up by the time
        // any handler deserializes data.
        MsgPackInit.InitMessagePack();
        GS.GameSparksAvailable += OnAvailable;
        MatchFoundMessage.Listener += OnMatchFound;
    }

    void OnDestroy()
    {
        if (inst == this)
        {
            GS.GameSparksAvailable -= OnAvailable;
            MatchFoundMessage.Listener -= OnMatchFound;
            inst = null;
        }
    }

    void OnAvailable(bool available)
    {
        // Cleared on every availability change, so a lost connection blocks saves and matchmaking
        // until a new sign-in succeeds.
        authenticated = false;
        if (!available)
        {
            Debug.Log("GameSparks is not available");
            return;
        }
        // Signs in with the device's id and, if a local profile exists, its display name; the
        // answer goes to OnAuthenticated.
        new DeviceAuthenticationRequest()
            .SetDeviceId(SystemInfo.deviceUniqueIdentifier)
            .SetDisplayName(MyLocalPlayer.inst != null ? MyLocalPlayer.inst.playerData.dispName : null)
            .Send(OnAuthenticated);
    }

    void OnAuthenticated(AuthenticationResponse response)
    {
        if (response.HasErrors)
        {
            Debug.LogError("Authentication failed: " + response.Errors.JSON);
            return;
        }
        // Server clock minus local clock in seconds, where the server sends milliseconds. Example:
        // serverTime 5000000 ms gives 5000 s, and with a local 4900 s the offset is 100. A missing
        // value makes the offset minus the local time.
        serverTimeOffset = (response.ScriptData.GetLong("serverTime") ?? 0) / 1000 - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        GSData data = response.ScriptData.GetGSData("player");
        myPlayer.playerId = response.UserId;
        ReadMyPlayer(data);
        authenticated = true;
        Debug.Log("Signed in as " + myPlayer.playerId + " (" + myPlayer.dispName + ")");

        MyLocalPlayer local = MyLocalPlayer.inst;
        if (local == null)
            return;
        // The server copy wins only if it has armies and neither local part has unsent changes
        // (state Local). Otherwise the local profile is marked Local and takes the server's player
        // id.
        if (data.GetString("armies") != null && local.playerSyncState != SyncState.Local && local.armyesSyncState != SyncState.Local)
        {
            local.UpdateInfoByNetPlayer(myPlayer);
        }
        else
        {
            // the server has not seen this profile or its last changes
            local.playerData.playerId = myPlayer.playerId;
            local.SetPlayerSynchState(SyncState.Local);
            local.SetArmySynchState(SyncState.Local);
            // Saves the local profile with its new id and Local states.
            local.SavePlayerInst();
        }
    }

    /// <summary>
    /// Missing fields fall back to 0, except the secondary colour, which falls back to 1, so the
    /// default colours differ.
    /// </summary>
    static void ReadPlayer(GSData data, PlayerInfo player)
    {
        player.dispName = data.GetString("dispName");
        player.pictNum = data.GetInt("pict") ?? 0;
        player.flagTexture = data.GetInt("flag") ?? 0;
        player.primaryColorNum = data.GetInt("color1") ?? 0;
        player.secondaryColorNum = data.GetInt("color2") ?? 1;
        player.level = data.GetInt("lvl") ?? 0;
    }

    static ArmySerData[] ReadArmies(GSData data)
    {
        string armies = data.GetString("armies");
        if (armies == null)
            return null;
        // Armies are Base64 text of a MessagePack array read with the default resolver, matching
        // how SaveArmies writes them.
        return MessagePackSerializer.Deserialize<ArmySerData[]>(Convert.FromBase64String(armies));
    }

    void ReadMyPlayer(GSData data)
    {
        ReadPlayer(data, myPlayer);
        myPlayer.globalRating = data.GetInt("rating") ?? 0;
        myPlayer.selectedArmy = data.GetInt("selArmy") ?? 0;
        ArmySerData[] armies = ReadArmies(data);
        if (armies != null)
        {
            myPlayer.armies = armies;
            // selectedArmy must lie within the array's bounds, or the indexing throws.
            myPlayer.army = armies[myPlayer.selectedArmy];
        }
        string chests = data.GetString("chests");
        if (chests != null)
            myPlayer.chests = MessagePackSerializer.Deserialize<ChestInfo[]>(Convert.FromBase64String(chests), ContractlessStandardResolver.Instance);
    }

    public static RTPlayerInfo GetRTPlayerInfoByGSData(GSData data)
    {
        GSData playerData = data.GetGSData("participantData");
        RTPlayerInfo player = new RTPlayerInfo();
        ReadPlayer(playerData, player);
        player.playerId = data.GetString("id");
        player.peerId = data.GetInt("peerId") ?? -1;
        player.isOnline = data.GetBoolean("online") ?? false;
        player.globalRating = playerData.GetInt("rating") ?? 0;
        ArmySerData[] armies = ReadArmies(playerData);
        if (armies != null)
            player.army = armies[playerData.GetInt("selArmy") ?? 0];
        return player;
    }

    public long GetServerTimeOfflineEpoch()
    {
        // Local Unix seconds shifted by the offset from sign-in; before any sign-in the offset is
        // 0 and this is local time.
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + serverTimeOffset;
    }

    public void GetLeaderboardEntry(string playerId, Action<int> cb)
    {
        // On error only a log is written and cb is not called, so callers must not wait for it.
        new LogEventRequest().SetEventKey("GET_PLAYER").SetEventAttribute("playerId", playerId).Send(response =>
        {
            if (response.HasErrors)
                Debug.LogError("No leaderboard entry for " + playerId);
            else
                cb(response.ScriptData.GetGSData("player").GetInt("rating") ?? 0);
        });
    }

    public void SetMyPlayerInfo(string dispName, int pictNum, int flagTexture, int primaryColorNum, int secondaryColorNum, Action<MyPlayerInfo> cb)
    {
        SavePlayer(new LogEventRequest()
            .SetEventAttribute("dispName", dispName)
            .SetEventAttribute("pict", pictNum)
            .SetEventAttribute("flag", flagTexture)
            .SetEventAttribute("color1", primaryColorNum)
            .SetEventAttribute("color2", secondaryColorNum)
            .SetEventAttribute("lvl", MyLocalPlayer.inst.playerData.level), cb);
    }

    public void SaveArmies(Action<MyPlayerInfo> cb)
    {
        MyLocalPlayer.LocalPlayerSaveData data = MyLocalPlayer.inst.playerData;
        SavePlayer(new LogEventRequest()
            .SetEventAttribute("selArmy", data.selectedArmy)
            .SetEventAttribute("armies", Convert.ToBase64String(MessagePackSerializer.Serialize(data.armies))), cb);
    }

    // the chests go up with every change of the profile
    void SavePlayer(LogEventRequest request, Action<MyPlayerInfo> cb)
    {
        // Without a sign-in nothing is sent and cb gets null at once, the same as a failed save.
        if (!authenticated)
        {
            if (cb != null)
                cb(null);
            return;
        }
        byte[] chests = MessagePackSerializer.Serialize(myPlayer.chests, ContractlessStandardResolver.Instance);
        request.SetEventKey("SET_PLAYER").SetEventAttribute("chests", Convert.ToBase64String(chests)).Send(response =>
        {
            if (response.HasErrors)
            {
                Debug.LogError("Profile not saved: " + response.Errors.JSON);
                if (cb != null)
                    cb(null);
                return;
            }
            // The server returns the stored profile, which replaces myPlayer's fields before cb
            // sees it.
            ReadMyPlayer(response.ScriptData.GetGSData("player"));
            if (cb != null)
                cb(myPlayer);
        });
    }

    public void FindMatch()
    {
        // No request is made while signed out or while a session exists in rt.
        if (!authenticated || rt != null)
        {
            Debug.Log("Can't look for a match now");
            return;
        }
        Dictionary<string, object> matchData = new Dictionary<string, object>();
        matchData["matchCode"] = matchShortCode;
        matchData["gameName"] = netBattle.gameName;
        matchData["sceneName"] = netBattle.sceneName;
        matchData["teamSize"] = 1;
        matchData["maxPlayers"] = 2;
        new MatchmakingRequest()
            .SetMatchShortCode(matchShortCode)
            .SetSkill(myPlayer.globalRating)
            .SetMatchData(new GSData(matchData))
            .Send(response =>
            {
                if (response.HasErrors)
                    Debug.LogError("Matchmaking failed: " + response.Errors.JSON);
                else
                    Debug.Log("Looking for a match");
            });
    }

    void OnMatchFound(MatchFoundMessage message)
    {
        if (rt != null)
            return;
        SparksRT session = gameObject.AddComponent<SparksRT>();
        session.StartSession(message);
        rt = session;
        Debug.Log("Match " + message.MatchId + " found, loading " + session.sessionInfo.gameInfo.sceneName);
        // The empty parameter leaves loadParam empty for the match scene.
        SceneLoader.inst.LoadScene(session.sessionInfo.gameInfo.sceneName, string.Empty);
    }
}
