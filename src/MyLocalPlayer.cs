/*
 * Keeps the local player's profile and game save in memory, stores both in PlayerPrefs as LZ4
 * MessagePack data encoded with SimpleCryptor and Base64, and tracks their sync state with
 * SparksNet. Awake loads the last player id, and Load calls LoadGame with that id, so the game
 * save exists before RecheckArmies copies current unit levels into the three armies. Edits to
 * gold, units or progress schedule a debounced save, and quitting, pausing or destruction flush
 * pending saves at once. Shadow copies of gold and units, lowered by fixed offsets, let the check
 * methods restore values that were changed without going through the update methods.
 */
using MessagePack;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyLocalPlayer : MonoBehaviour
{
    /// <summary>
    /// Profile record stored under string MessagePack keys; the field defaults apply to a new
    /// instance before Initialize fills it.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class LocalPlayerSaveData
    {
        [Key("id")]
        public string playerId;                 
        [Key("name")]
        public string dispName;
        [Key("lvl")]
        public int level;
        [Key("pict")]
        public int pictNum;
        [Key("flag")]
        public int flagTexture;
        [Key("color1")]
        public int primaryColorNum;
        /// <summary>
        /// Starts at 1 rather than 0 in a fresh record.
        /// </summary>
        [Key("color2")]
        public int secondaryColorNum = 1;
        [Key("selArmy")]
        public int selectedArmy;
        /// <summary>
        /// Three army slots; RecheckArmies reads indexes 0 to 2 directly, so the array must keep at
        /// least three entries.
        /// </summary>
        [Key("armies")]
        public ArmySerData[] armies = new ArmySerData[3];
    }

    [Serializable]
    [MessagePackObject]
    public class GameSaveData
    {
        /// <summary>
        /// One entry per season index holding the furthest level recorded; UpdateProgress pads
        /// unreached seasons with -1 and only ever raises a value.
        /// </summary>
        [Key("progress")]
        public List<int> progress = new List<int>();
        /// <summary>
        /// Index 0 is the gold balance spent by SpentGold and mirrored in doubleCheckRes.
        /// </summary>
        [Key("res")]
        public int[] res = new int[2];
        /// <summary>
        /// Kept index-aligned with doubleCheckUnits, because a unit's position sets its shadow
        /// offset.
        /// </summary>
        [Key("units")]
        public List<UnitSerData> units = new List<UnitSerData>();
    }
    /// <summary>
    /// Singleton set in Awake; any later instance destroys its own object.
    /// </summary>
    public static MyLocalPlayer inst;
    public LocalPlayerSaveData playerData;
    public GameSaveData gameSaveData;

    public LocalPlayerSO defaultPlayerSet;
    public LevelsSO localLevels;

    public SyncState playerSyncState;
    public SyncState armyesSyncState;
    public SyncState saveGameSyncState;
   
    public event OnMyPlayerChanged OnMyPlayerChangedEvt;
    public event SynchStateChanged OnMySynchChangedEvt;

    public delegate void GameSaveDataChanged(GameSaveData data);
    public delegate void OnMyPlayerChanged(LocalPlayerSaveData playerData);
    public delegate void SynchStateChanged(SyncState player, SyncState army, SyncState data);

    /// <summary>
    /// Replaces the unit with the same key or appends it, then writes a shadow at the same index so
    /// CheckDoubleCheckUnits stays aligned. The offset is 2 + index * 2, so a unit at index 1 with
    /// lvl 7 stores shadow lvl 3. No save is scheduled here.
    /// </summary>
    public void SetUnit(UnitSerData unit)
    {
        int index = gameSaveData.units.FindIndex(u => u.key == unit.key);
        if (index >= 0)
        {
            gameSaveData.units[index] = unit;
            UnitSerData dObj = new UnitSerData { key = unit.key, lvl = unit.lvl-(2+index*2), progress = unit.progress-(2+index*2), bools=unit.bools};
            doubleCheckUnits[index] = dObj;
        }
        else
        {
            index = gameSaveData.units.Count;
            gameSaveData.units.Add(unit);
            UnitSerData dObj = new UnitSerData { key = unit.key, lvl = unit.lvl - (2 +index*2), progress = unit.progress - (2 + index*2), bools = unit.bools };
            doubleCheckUnits.Add(dObj);
        }
        UpdateUnits();
    }

    /// <summary>
    /// Returns the first unit with a matching key, or null; LoadGame and RecheckArmies treat null
    /// as meaning the unit is not stored.
    /// </summary>
    public UnitSerData GetUnit(string key)
    {
        return gameSaveData.units.Find(u => u.key == key);
    }

    /// <summary>
    /// Reverts a gold value changed outside UpdateRes before testing, so the comparison uses the
    /// shadowed balance. On success it deducts, refreshes the shadow through UpdateRes and
    /// schedules a save; with too little gold nothing changes and false is returned.
    /// </summary>
    public bool SpentGold(int value)
    {
        CheckDoubleCheckRes();

        if(gameSaveData.res[0] >= value)
        {
            gameSaveData.res[0] -= value;
            MyAnal.SpentCoins(value);
            UpdateRes();
            SaveGameDelayed();
            return true;
        }
        return false;
    }

    public event GameSaveDataChanged ResUpdated;
    public event GameSaveDataChanged UnitsUpdated;

    /// <summary>
    /// Refreshes the gold shadow before notifying; every intended change to res[0] has to pass
    /// through here, or the next check reverts it.
    /// </summary>
    public void UpdateRes()
    {
        UpdateDoubleCheckRes();

        if (ResUpdated != null)
        {
            ResUpdated(gameSaveData);
        }
    }

    public void UpdateUnits()
    {
        if (UnitsUpdated != null)
        {
            UnitsUpdated(gameSaveData);
        }
    }
    /// <summary>
    /// Shadow copies of gameSaveData.units by index, with lvl and progress lowered by 2 + index *
    /// 2.
    /// </summary>
    private List<UnitSerData> doubleCheckUnits = new List<UnitSerData>();
    /// <summary>
    /// Rebuilds every shadow from the current units, which is needed after a load replaces the
    /// list.
    /// </summary>
    private void UpdateDoubleCheckUnits()
    {
        doubleCheckUnits = new List<UnitSerData>(gameSaveData.units.Count);

        for (int i = 0; i< gameSaveData.units.Count; i++)
        {
            UnitSerData data = gameSaveData.units[i];
            UnitSerData dObj = new UnitSerData { key = data.key, lvl = data.lvl - (2 + i * 2), progress = data.progress - (2 + i * 2), bools = data.bools };
            doubleCheckUnits.Add(dObj);
        }
    }
    /// <summary>
    /// Gold minus 2, written only by UpdateDoubleCheckRes.
    /// </summary>
    private int doubleCheckRes;
    private void UpdateDoubleCheckRes()
    {
        doubleCheckRes = gameSaveData.res[0] - 2;
    }
    /// <summary>
    /// Returns false and sets res[0] back to the shadow plus 2 when the two disagree. Example:
    /// after UpdateRes at 100 gold the shadow is 98; if res[0] becomes 500 directly, 98 differs
    /// from 498 and res[0] returns to 100.
    /// </summary>
    public bool CheckDoubleCheckRes()
    {
        bool flag = true;
        if (doubleCheckRes != gameSaveData.res[0] - 2)
        {
            flag = false;
            gameSaveData.res[0] = doubleCheckRes + 2;
        }
        return flag;
    }
    /// <summary>
    /// Compares each unit with the shadow at the same index and restores progress and lvl from it
    /// on a mismatch; doubleCheckUnits must hold at least as many entries as units.
    /// </summary>
    public bool CheckDoubleCheckUnits()
    {
        bool flag = true;
        for(int i = 0; i< gameSaveData.units.Count; i++)
        {
            int sum = 2 + i * 2;
            UnitSerData dObj = doubleCheckUnits[i];
            if (dObj.progress != gameSaveData.units[i].progress - (sum))
            {
                flag = false;
                gameSaveData.units[i].progress = dObj.progress + sum;
            }
            if (dObj.lvl != gameSaveData.units[i].lvl - (sum))
            {
                flag = false;
                gameSaveData.units[i].lvl = dObj.lvl + sum;
            }
        }
        return flag;
    }
    /// <summary>
    /// Writes pending delayed saves immediately, since their coroutines stop with the object.
    /// </summary>
    private void OnDestroy()
    {
        if(savePlayerCorotine != null)
        {
            SavePlayerInst();
        }
        if (saveCoroutine != null)
        {
            SaveGameInstant();
        }
    }
    private void OnApplicationQuit()
    {
        if (savePlayerCorotine != null)
        {
            SavePlayerInst();
        }
        if (saveCoroutine != null)
        {
            SaveGameInstant();
        }
    }
    /// <summary>
    /// Flushes only when pausing, not on resume, so pending writes land before the app may be
    /// suspended.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (savePlayerCorotine != null)
            {
                SavePlayerInst();
            }
            if (saveCoroutine != null)
            {
                SaveGameInstant();
            }
        }
    }
    /// <summary>
    /// Id of the loaded game save; it forms the PlayerPrefs keys and the cipher key, and only
    /// LoadGame assigns it.
    /// </summary>
    private string saveId;
    private Coroutine saveCoroutine;

    /// <summary>
    /// Drops any pending save, deletes the stored save and reloads, which takes LoadGame's default
    /// branch and rebuilds units from defaultPlayerSet.
    /// </summary>
    public void ResetSaveGame()
    {
        if (saveCoroutine != null)
        {
            StopCoroutine(saveCoroutine);
            saveCoroutine = null;

        }
        PlayerPrefs.DeleteKey("SaveData_" + saveId);
        LoadGame(saveId);
        SaveGameInstant();
    }

    /// <summary>
    /// Debounces game saves: each call restarts a 4-second realtime wait, so a burst of edits
    /// yields one write. Armies are reconciled now so listeners see new unit levels before the
    /// write.
    /// </summary>
    public void SaveGameDelayed()
    {
        if (saveCoroutine != null)
        {
            StopCoroutine(saveCoroutine);
            saveCoroutine = null;

        }
        if (RecheckArmies())
        {
            PlayerChanged();
        }
        saveCoroutine = StartCoroutine(SaveDelay());
    }

    /// <summary>
    /// Clears the handle before saving so SaveGameInstant does not stop this running coroutine.
    /// </summary>
    IEnumerator SaveDelay()
    {
        yield return new WaitForSecondsRealtime(4);
        saveCoroutine = null;
        SaveGameInstant();
    }

    /// <summary>
    /// Stops any pending delayed save, restores gold and units from their shadows where they
    /// differ, serializes, stores under SaveData_ plus saveId and returns the stored string.
    /// </summary>
    public string SaveGameInstant()
    {
        if (saveCoroutine != null)
        {
            StopCoroutine(saveCoroutine);
            saveCoroutine = null;
        }
        CheckDoubleCheckRes();
        CheckDoubleCheckUnits();

        string dataStr = GetSerialized(gameSaveData, saveId);
        PlayerPrefs.SetString("SaveData_" + saveId, dataStr);

        if (RecheckArmies())
        {
            PlayerChanged();
        }
        return dataStr;
    }

    /// <summary>
    /// Switches to the save for id. A pending save is flushed first when id differs, while saveId
    /// still names the old save. A missing or unreadable save becomes a new one seeded with each
    /// distinct unit of the default armies and is written at once with Network sync state.
    /// </summary>
    public GameSaveData LoadGame(string id)
    {
        if (saveCoroutine != null)
        {
            StopCoroutine(saveCoroutine);
            saveCoroutine = null;
            if (id != saveId)
            {
                SaveGameInstant();
            }
        }
        saveId = id;

        // GetSaveGame returns null on any decoding failure, which sends control to the default
        // branch.
        GameSaveData data = GetSaveGame(PlayerPrefs.GetString("SaveData_" + saveId, string.Empty), saveId);
        if (data != null)
        {
            gameSaveData = data;
            if (gameSaveData.units == null)
            {
                gameSaveData.units = new List<UnitSerData>();
            }
            UpdateRes();
            UpdateDoubleCheckUnits();
            UpdateUnits();
            saveGameSyncState = (SyncState)PlayerPrefs.GetInt("SynchStateData_" + saveId, (int)SyncState.Network);
        }
        else
        {
            gameSaveData = new GameSaveData();

            // The GetUnit checks keep a unit shared by several armies from being added twice.
            foreach(ArmySerData army in defaultPlayerSet.armies)
            {
                UnitSerData tower = army.tower;
                if (tower != null && GetUnit(tower.key) == null)
                {
                    SetUnit(tower);
                }
                foreach(UnitSerData unit in army.units)
                {
                    if (unit != null && GetUnit(unit.key) == null)
                    {
                        SetUnit(unit);
                    }
                }
            }
            UpdateRes();
            // Rebuilds the shadows from scratch after the seeding above.
            UpdateDoubleCheckUnits();
            UpdateUnits();
            SaveGameInstant();
            SetSaveGameSynchState(SyncState.Network);
        }

        if (gameSaveData.progress == null)
        {
            gameSaveData.progress = new List<int>();
        }
        // Guarantees season 0 has an entry, so GetSeasonProgress(0) returns 0 instead of -1.
        if(gameSaveData.progress.Count == 0)
        {
            gameSaveData.progress.Add(0);
        }

        // These keys carry no saveId, so the next-level pointer is shared by all saves.
        nextLvl = PlayerPrefs.GetInt("NextLvl", 0);
        nextSeason = PlayerPrefs.GetInt("NextSeason", 0);

        return gameSaveData;
    }
    private int nextLvl;
    private int nextSeason;

    /// <summary>
    /// Returns the stored next level capped at the progress recorded for the next season. Example:
    /// nextLvl 6 with progress[nextSeason] 3 returns 3; a season without an entry leaves nextLvl
    /// unchanged.
    /// </summary>
    public int GetNextLvl()
    {
        int result = nextLvl;
        if(nextSeason < gameSaveData.progress.Count && result > gameSaveData.progress[nextSeason])
        {
            result = gameSaveData.progress[nextSeason];
        }
        return result;
    }

    public int GetNextSeason()
    {
        return nextSeason;
    }

    /// <summary>
    /// Returns -1 for a season beyond the recorded list.
    /// </summary>
    public int GetSeasonProgress(int season)
    {
        int result = -1;
        if (season < gameSaveData.progress.Count)
        {
            result = gameSaveData.progress[season];
        }
        return result;
    }

    /// <summary>
    /// Records that level newProgress of season was finished and moves the pointer one level on,
    /// wrapping into the next season and from the last season back to 0. Example: with 5 levels in
    /// season 0, UpdateProgress(0, 4) gives nextLvl 5, which is not below 5, so nextLvl 0 and
    /// nextSeason 1; progress is padded to two entries and progress[1] goes from -1 to 0, returning
    /// true.
    /// </summary>
    public bool UpdateProgress(int season,int newProgress)
    {
        bool res = false;

        nextSeason = season;
        nextLvl = newProgress + 1;
        if (nextLvl >= localLevels.seasons[nextSeason].lvls.Count)
        {
            nextLvl = 0;
            nextSeason = season+1;
            if(nextSeason >= localLevels.seasons.Count)
            {
                nextSeason = 0;
            }
        }

        PlayerPrefs.SetInt("NextLvl", nextLvl);
        PlayerPrefs.SetInt("NextSeason", nextSeason);

        // Pads with -1 so the index exists and any real level compares higher.
        while (gameSaveData.progress.Count <= nextSeason)
        {
            gameSaveData.progress.Add(-1);
        }
        if (gameSaveData.progress[nextSeason] < nextLvl)
        {
            gameSaveData.progress[nextSeason] = nextLvl;
            res = true;
        }

        SaveGameDelayed();
        return res;
    }
    /// <summary>
    /// Serializes with LZ4 MessagePack, encodes with SimpleCryptor using a key built from addKey,
    /// and returns Base64; addKey needs at least three characters or Substring throws.
    /// </summary>
    public static string GetSerialized(GameSaveData save, string addKey)
    {
        MsgPackInit.InitMessagePack();
        string tKey = addKey.Substring(0, 3) + "~58%369" + addKey + "+!175";
        var serializedData = LZ4MessagePackSerializer.Serialize(save);

        byte[] tData = SimpleCryptor.Encode(serializedData, tKey);

        return Convert.ToBase64String(tData);
    }

    /// <summary>
    /// Reverses GetSerialized; any exception, including one from a short addKey, yields null.
    /// </summary>
    public static GameSaveData GetSaveGame(string str, string addKey)
    {
        MsgPackInit.InitMessagePack();
        try
        {
            byte[] tBytes = Convert.FromBase64String(str);
            string tKey = addKey.Substring(0, 3) + "~58%369" + addKey + "+!175";
            return LZ4MessagePackSerializer.Deserialize<GameSaveData>(SimpleCryptor.Decode(tBytes, tKey));
        }
        catch (Exception)
        {
            return null;
        }
    }

    #region Player

    /// <summary>
    /// Fills the profile from a preset and takes the device identifier as id. Armies are copied
    /// slot by slot, and an existing units array keeps its length, so the preset must supply at
    /// least as many armies and units. Both sync states are set to Network, so the SavePlayerInst
    /// call here stores locally without a server push.
    /// </summary>
    public void Initialize(LocalPlayerSO playerInfo)
    {
        playerData.playerId = SystemInfo.deviceUniqueIdentifier;
        playerData.dispName = playerInfo.dispName;
        playerData.level = playerInfo.level;
        playerData.pictNum = playerInfo.pictNum;
        playerData.flagTexture = playerInfo.flagTexture;
        playerData.primaryColorNum = playerInfo.primaryColorNum;
        playerData.secondaryColorNum = playerInfo.secondaryColorNum;
        playerData.selectedArmy = playerInfo.selectedArmy;

        if (playerData.armies == null)
        {
            playerData.armies = new ArmySerData[3];
        }
        for (int i = 0; i < playerData.armies.Length; i++)
        {
            if (playerData.armies[i] == null)
            {
                playerData.armies[i] = new ArmySerData();
            }

            ArmySerData army = playerInfo.armies[i];

            playerData.armies[i].tower = army.tower;
            if (playerData.armies[i].units == null)
            {
                playerData.armies[i].units = new UnitSerData[army.units.Length];
            }
            for(int j = 0; j< playerData.armies[i].units.Length; j++)
            {
                playerData.armies[i].units[j] = army.units[j];
            }
        }
        SetPlayerSynchState(SyncState.Network);
        SetArmySynchState(SyncState.Network);
        SavePlayerInst();
    }

    /// <summary>
    /// Adopts a server profile and marks it Synchronized. Armies count as synchronized only when
    /// every incoming slot is non-null; otherwise their state becomes Local, and the SavePlayerInst
    /// call at the end then uploads the local armies through SaveArmiesToServer.
    /// </summary>
    public void UpdateInfoByNetPlayer(MyPlayerInfo playerInfo)
    {
        playerData.playerId = playerInfo.playerId;
        playerData.dispName = playerInfo.dispName;
        playerData.level = playerInfo.level;
        playerData.pictNum = playerInfo.pictNum;
        playerData.flagTexture = playerInfo.flagTexture;
        playerData.primaryColorNum = playerInfo.primaryColorNum;
        playerData.secondaryColorNum = playerInfo.secondaryColorNum;
        SetPlayerSynchState(SyncState.Synchronized);

        bool armiesComplete = true;
        playerData.selectedArmy = playerInfo.selectedArmy;

        if (playerData.armies == null)
        {
            playerData.armies = new ArmySerData[3];
        }
        for (int i = 0; i < playerData.armies.Length; i++)
        {
            if (playerData.armies[i] == null)
            {
                playerData.armies[i] = new ArmySerData();
            }

            ArmySerData army = playerInfo.armies[i];
            if (army != null)
            {
                playerData.armies[i].tower = army.tower;
                if (playerData.armies[i].units == null)
                {
                    playerData.armies[i].units = new UnitSerData[army.units.Length];
                }
                for (int j = 0; j < playerData.armies[i].units.Length; j++)
                {
                    playerData.armies[i].units[j] = army.units[j];
                }
            }
            else
            {
                armiesComplete = false;
            }
        }
        if (armiesComplete)
        {
            SetArmySynchState(SyncState.Synchronized);
        }
        else
        {
            SetArmySynchState(SyncState.Local);
        }
        SavePlayerInst();
    }

    public void PlayerChanged()
    {
        if (OnMyPlayerChangedEvt != null)
        {
            OnMyPlayerChangedEvt(playerData);
        }
    }

    #endregion
    #region Players Save

    private Coroutine savePlayerCorotine;

    /// <summary>
    /// Debounced profile save; each call restarts the wait, 3 seconds by default.
    /// </summary>
    public void SavePlayerDelayed(float saveDelay = 3f)
    {
        if (savePlayerCorotine != null)
        {
            StopCoroutine(savePlayerCorotine);
            savePlayerCorotine = null;
        }

        savePlayerCorotine = StartCoroutine(SavePlayerCorotine(saveDelay));
    }
    /// <summary>
    /// Clears the handle before saving so SavePlayerInst does not stop this coroutine.
    /// </summary>
    IEnumerator SavePlayerCorotine(float saveDelay)
    {
        yield return new WaitForSecondsRealtime(saveDelay);
        savePlayerCorotine = null;
        SavePlayerInst();
    }

    public bool IsPlayerWaitForSave()
    {
        return savePlayerCorotine != null;
    }

    /// <summary>
    /// Writes the profile after reconciling armies with the current units, records its id as LastId
    /// for the next Awake, then pushes profile and armies to SparksNet if their state is Local.
    /// </summary>
    public void SavePlayerInst()
    {
        if (savePlayerCorotine != null)
        {
            StopCoroutine(savePlayerCorotine);
            savePlayerCorotine = null;
        }

        MsgPackInit.InitMessagePack();
        string tplayerId = playerData.playerId;
        RecheckArmies();
        // playerId needs at least three characters for this key.
        string tKey = tplayerId.Substring(0, 3) + "~58%369" + tplayerId + "+!175";
        var serializedData = LZ4MessagePackSerializer.Serialize(playerData);

        byte[] tData = SimpleCryptor.Encode(serializedData, tKey);
        string tDataStr = Convert.ToBase64String(tData);

        PlayerPrefs.SetString("Player_" + tplayerId, tDataStr);
        PlayerPrefs.SetString("LastId", tplayerId);

        // Moving to Synchronization before the request means a repeat call while it is in flight
        // sends nothing. On failure the field is reset directly, so no event fires and the stored
        // state keeps its old value.
        if (playerSyncState == SyncState.Local)
        {
            playerSyncState = SyncState.Synchronization;
            SparksNet.inst.SetMyPlayerInfo(playerData.dispName, playerData.pictNum, playerData.flagTexture, 
                playerData.primaryColorNum, playerData.secondaryColorNum, 
                (MyPlayerInfo myNetPlayer) => 
                {
                    if (myNetPlayer != null)
                    {
                        SetPlayerSynchState(SyncState.Synchronized);
                    }
                    else
                    {
                        playerSyncState = SyncState.Local;
                    }
                    return;
                }
            );
        }
        PlayerChanged();

        SaveArmiesToServer();
    }

    /// <summary>
    /// Only Local state starts an upload, with the same Synchronization guard and failure reset as
    /// the profile push.
    /// </summary>
    public void SaveArmiesToServer()
    {
        if(armyesSyncState == SyncState.Local)
        {
            armyesSyncState = SyncState.Synchronization;
            SparksNet.inst.SaveArmies(
                (MyPlayerInfo myNetPlayer) =>
                {
                    if (myNetPlayer != null)
                    {
                        SetArmySynchState(SyncState.Synchronized);
                    }
                    else
                    {
                        armyesSyncState = SyncState.Local;
                    }
                    return;
                }
            );
        }
    }

    /// <summary>
    /// For each of the three armies, replaces the tower and units with the stored unit of the same
    /// key when lvl or bools differ, and clears entries whose key is no longer stored. A null army
    /// slot becomes a new army with five empty unit slots. Returns true on any change, which makes
    /// SaveGameDelayed and SaveGameInstant fire PlayerChanged. gameSaveData must already be loaded.
    /// </summary>
    private bool RecheckArmies()
    {
        bool changed = false;
        for (int i = 0; i < 3; i++)
        {
            ArmySerData army = playerData.armies[i];
            if(army == null)
            {
                army = new ArmySerData { units = new UnitSerData[5] };
            }
            UnitSerData tower = army.tower;
            if (tower != null)
            {
                UnitSerData sTower = GetUnit(tower.key);
                if (sTower != null)
                {
                    if(sTower.lvl != tower.lvl || sTower.bools != tower.bools)
                    {
                        changed = true;
                        army.tower = sTower;
                    }
                }
                else
                {
                    changed = true;
                    army.tower = null;
                }
            }
            for (int j = 0; j < army.units.Length; j++)
            {
                UnitSerData unit = army.units[j];
                if (unit != null)
                {
                    UnitSerData sUnit = GetUnit(unit.key);
                    if (sUnit != null)
                    {
                        if (sUnit.lvl != unit.lvl || sUnit.bools != unit.bools)
                        {
                            changed = true;
                            army.units[j] = sUnit;
                        }
                    }
                    else
                    {
                        changed = true;
                        army.units[j] = null;
                    }
                }
            }
            playerData.armies[i] = army;
        }
        return changed;
    }

    /// <summary>
    /// Each of these setters raises the event with all three states and persists its own state
    /// under a key built from the player id, or from saveId for the game save; Load and LoadGame
    /// read those keys back.
    /// </summary>
    public void SetPlayerSynchState(SyncState state)
    {
        playerSyncState = state;

        if (OnMySynchChangedEvt != null)
        {
            OnMySynchChangedEvt(playerSyncState, armyesSyncState, saveGameSyncState);
        }
        PlayerPrefs.SetInt("SynchState_" + playerData.playerId, (int)playerSyncState);
    }
    public void SetArmySynchState(SyncState state)
    {
        armyesSyncState = state;

        if (OnMySynchChangedEvt != null)
        {
            OnMySynchChangedEvt(playerSyncState, armyesSyncState, saveGameSyncState);
        }
        PlayerPrefs.SetInt("SynchStateArmy_" + playerData.playerId, (int)armyesSyncState);
    }

    public void SetSaveGameSynchState(SyncState state)
    {
        saveGameSyncState = state;

        if (OnMySynchChangedEvt != null)
        {
            OnMySynchChangedEvt(playerSyncState, armyesSyncState, saveGameSyncState);
        }
        PlayerPrefs.SetInt("SynchStateData_" + saveId, (int)saveGameSyncState);
    }
    #endregion

    /// <summary>
    /// Writes a pending save of the current profile before switching ids.
    /// </summary>
    public LocalPlayerSaveData LoadPlayer(string id)
    {
        if(savePlayerCorotine != null)
        {
            SavePlayerInst();
        }
        return Load(id);
    }

    /// <summary>
    /// Clearing playerData defeats Load's same-id shortcut and forces a read from PlayerPrefs.
    /// </summary>
    public LocalPlayerSaveData ReloadPlayer()
    {
        string id = playerData.playerId;
        playerData = null;
        return Load(id);
    }

    /// <summary>
    /// Returns the current profile unchanged when id already matches. Otherwise it decodes Player_
    /// plus id; any failure leaves data null, a new profile is built from defaultPlayerSet, and
    /// null is returned even though playerData is set.
    /// </summary>
    LocalPlayerSaveData Load(string id)
    {
        if (playerData != null && playerData.playerId == id)
        {
            return playerData;
        }

        MsgPackInit.InitMessagePack();

        LocalPlayerSaveData data= null;

        try
        {
            string dataStr = PlayerPrefs.GetString("Player_" + id, string.Empty);
            byte[] tBytes = Convert.FromBase64String(dataStr);
            string tKey = id.Substring(0, 3) + "~58%369" + id + "+!175";

            data = LZ4MessagePackSerializer.Deserialize<LocalPlayerSaveData>(SimpleCryptor.Decode(tBytes, tKey));
        }
        catch (Exception)
        {
        }

        // Loads the game save before the armies are reconciled below, since RecheckArmies looks
        // units up in it.
        LoadGame(id);

        if (data != null)
        {
            playerData = data;
            playerSyncState = (SyncState)PlayerPrefs.GetInt("SynchState_" + playerData.playerId, (int)SyncState.Network);
            armyesSyncState = (SyncState)PlayerPrefs.GetInt("SynchStateArmy_" + playerData.playerId, (int)SyncState.Network);
        }
        else
        {
            playerData = new LocalPlayerSaveData();
            Initialize(defaultPlayerSet);

            SetPlayerSynchState(SyncState.Network);
            SetArmySynchState(SyncState.Network);

        }
        RecheckArmies();
        if (OnMyPlayerChangedEvt != null)
        {
            OnMyPlayerChangedEvt(playerData);
        }
        return data;
    }

    /// <summary>
    /// Loads the profile before inst is assigned; the id is the one last saved, or the device
    /// identifier on first run.
    /// </summary>
    private void Awake()
    {
        if(inst == null)
        {
            string lastId = PlayerPrefs.GetString("LastId", SystemInfo.deviceUniqueIdentifier);
            LoadPlayer(lastId);
            inst = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (inst != this)
        {
            Destroy(gameObject);
        }
    }
}
