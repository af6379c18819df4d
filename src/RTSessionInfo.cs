/*
 * Holds the state of one real-time match session: server connection details, match settings, two
 * team arrays and a flat player list. SetRTSession builds all of it from a match-found message,
 * and SessionUpdate then reconciles the player list against later update messages for the same
 * match id. SessionUpdate relies on the team id lists and team arrays that SetRTSession creates,
 * so it must come after it. Every state change raises OnRTSessionChangedEvt, and rating lookups
 * for other players raise it again when their callbacks arrive.
 */
using GameSparks.Api.Messages;
using System;
using System.Collections.Generic;

[Serializable]
public class RTSessionInfo {
    public delegate void OnRTSessionChanged(RTSessionInfo info);

    public bool isActive = false;
    public int serverPort;
    public string serverUrl;
    public string acccessToken;
    public string matchID;
    public NetworkGameInfo gameInfo;
    public RTPlayerInfo myPlayer;
    /// <summary>
    /// teams[0] holds team A and teams[1] holds team B; a player's slot is their position in the
    /// TeamA or TeamB id list.
    /// </summary>
    public RTPlayerInfo[][] teams;
    public List<RTPlayerInfo> playerList = new List<RTPlayerInfo>(2);

    /// <summary>
    /// Id order taken from the match data, used to map players to team slots.
    /// </summary>
    private List<string> teamA_Ids;
    private List<string> teamB_Ids;

    public event OnRTSessionChanged OnRTSessionChangedEvt;

    // Call to invalidate player PeerIds
    public void CloseSession() {
        isActive = false;
        // -1 marks a player with no peer, the same value SessionUpdate uses.
        playerList.ForEach(p => p.peerId = -1);
        if (OnRTSessionChangedEvt != null) OnRTSessionChangedEvt(this);
    }

    public RTPlayerInfo GetPlayerByPeer(int peer) {
        // Returns the first player with that peer id, or null if none has it.
        return playerList.Find(p => p.peerId == peer);
    }

    public void SetRTSession(MatchFoundMessage message) {
        // A missing port is stored as -1.
        this.serverPort = message.Port ?? -1;
        this.serverUrl = message.Host;
        this.acccessToken = message.AccessToken;
        this.matchID = message.MatchId;
        isActive = true;

        // get match data
        var matchData = message.MatchData.GetGSData("matchData");
        teamA_Ids = message.MatchData.GetStringList("TeamA");
        teamB_Ids = message.MatchData.GetStringList("TeamB");

        // set game info
        gameInfo.matchCode = matchData.GetString("matchCode");
        gameInfo.gameName = matchData.GetString("gameName");
        gameInfo.sceneName = matchData.GetString("sceneName") ;
        gameInfo.teamSize = matchData.GetInt("teamSize") ?? 0;
        gameInfo.maxPlayers = matchData.GetInt("maxPlayers") ?? 0;

        // Each team array has teamSize slots, so an id list longer than teamSize makes the slot
        // assignment below throw.
        teams = new RTPlayerInfo[2][];
        teams[0] = new RTPlayerInfo[gameInfo.teamSize];
        teams[1] = new RTPlayerInfo[gameInfo.teamSize];

        var participants = message.Participants;
        playerList.Clear();
        foreach (var player in participants) {
            var rtPlayer = SparksNet.GetRTPlayerInfoByGSData(player.BaseData);
            int index = -1;
            // A player whose id is in neither list is kept only in playerList, and one listed in
            // both is placed in both teams.
            index = teamA_Ids.IndexOf(rtPlayer.playerId);
            if (index >= 0) {
                teams[0][index] = rtPlayer;
            }
            index = teamB_Ids.IndexOf(rtPlayer.playerId);
            if (index >= 0) {
                teams[1][index] = rtPlayer;
            }

            // Other players' ratings arrive later through callbacks; the local player's rating is
            // copied from SparksNet.inst.myPlayer right away.
            if(rtPlayer.playerId != SparksNet.inst.myPlayer.playerId) {
                SparksNet.inst.GetLeaderboardEntry(rtPlayer.playerId, rating => {
                    rtPlayer.globalRating = rating;
                    if (OnRTSessionChangedEvt != null) OnRTSessionChangedEvt(this);
                });
            } else {
                myPlayer = rtPlayer;
                myPlayer.globalRating = SparksNet.inst.myPlayer.globalRating;
            }

            playerList.Add(rtPlayer);
        }

        UpdatePrimes();
        if (OnRTSessionChangedEvt != null) OnRTSessionChangedEvt(this);
    }

    // handle player changes, new players, dccs
    public void SessionUpdate(MatchUpdatedMessage message) {
        // Updates for any other match are ignored.
        if (message.MatchId != matchID) return;

        var participants = message.Participants;
        // Peer ids are cleared first, so an existing player missing from this message ends with
        // -1, while each one present gets its current peer id below.
        playerList.ForEach(p => p.peerId = -1);
        foreach(var participant in participants) {
            var rtPlayer = playerList.Find(p => p.playerId == participant.Id);
            if (rtPlayer == null) {
                // new player connecting
                rtPlayer = SparksNet.GetRTPlayerInfoByGSData(participant.BaseData);

                int index = -1;
                index = teamA_Ids.IndexOf(rtPlayer.playerId);
                if (index >= 0) {
                    teams[0][index] = rtPlayer;
                }
                index = teamB_Ids.IndexOf(rtPlayer.playerId);
                if (index >= 0) {
                    teams[1][index] = rtPlayer;
                }

                if (rtPlayer.playerId != SparksNet.inst.myPlayer.playerId) {
                    SparksNet.inst.GetLeaderboardEntry(rtPlayer.playerId, rating => {
                        rtPlayer.globalRating = rating;
                        if (OnRTSessionChangedEvt != null) OnRTSessionChangedEvt(this);
                    });
                } else {
                    myPlayer = rtPlayer;
                    myPlayer.globalRating = SparksNet.inst.myPlayer.globalRating;
                }

                playerList.Add(rtPlayer);
            } else {
                // update player
                rtPlayer.playerId = participant.Id;
                rtPlayer.dispName = participant.DisplayName;
                rtPlayer.peerId = participant.PeerId ?? -1;
                rtPlayer.isOnline = participant.Online ?? false;
            }
        }

        UpdatePrimes();
        if (OnRTSessionChangedEvt != null) OnRTSessionChangedEvt(this);
    }

    private static Action<RTPlayerInfo> ta, tb;

    private void UpdatePrimes() {
        // Only the first slot of each team is compared; for example, if both have primaryColorNum
        // 3, team A's player keeps prime and team B's loses it.
        if (teams[0][0] != null && teams[1][0] != null && teams[0][0].primaryColorNum == teams[1][0].primaryColorNum) {
            teams[1][0].prime = false;
            teams[0][0].prime = true;
        }
    }
}
