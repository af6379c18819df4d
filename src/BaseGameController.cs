/*
 * Runs one two-team match scene. Start stores the instance and calls Init. Init picks network or
 * local mode by whether SparksNet.rt exists, pauses time, and builds both Team objects. It then
 * fills in the players, armies and towers, assigns sides and UI, and initializes the teams.
 * ReadyToStart leads to AllPlayersReady, which unpauses the game. A destroyed tower ends the
 * match, either locally through GameOver or by reporting results to the session. The pauseGame and
 * gameOver event assets hold the shared state, and a set gameOver stops PauseGame from ever
 * resuming time.
 */
using GameSparks.RT;
using UnityEngine;

public class BaseGameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start; RandomAI reaches level objects through this static reference.
    /// </summary>
    public static BaseGameController inst;
    public LvlObjs lvlObjs;
    public GameInfo gameInfo;
    public LocalPlayerSO localPlayer;
    public AudioClip battleMusic;
    public ColorSO playerColors;
    public PicturesSO flagsPictures;
    public AllArmySettings allArmy;
    public BoolEventSO gameOver;
    public BoolEventSO pauseGame;
    public TeamSettings[] teamSets;
    public Team myTeam;
    public Team enemyTeam;

    /// <summary>
    /// True only in a network session where this client is the first player of team 0; set in
    /// SetTeamSides.
    /// </summary>
    [HideInInspector] public bool rtLead;

    /// <summary>
    /// Lets Restart tell a first start, which needs the full Init, from a replay that only
    /// re-initializes the teams.
    /// </summary>
    protected bool initialized;
    /// <summary>
    /// Indexed by side 0 or 1, matching the entries of teamSets, lvlObjs.spawners and
    /// lvlObjs.towerPlaces; filled by Init.
    /// </summary>
    protected Team[] teams = new Team[2];
    public enum GameType
    {
        Network,
        Local
    }
    public GameType gameType;

    /// <summary>
    /// No bounds check, so only 0 and 1 are valid.
    /// </summary>
    public Team GetTeamByNum(int num)
    { return teams[num]; }
    /// <summary>
    /// Any argument other than myTeam, including enemyTeam or null, yields myTeam.
    /// </summary>
    public Team GetEnemy(Team ally)
    {
        if (ally == myTeam)
            return enemyTeam;
        return myTeam;
    }

    /// <summary>
    /// Replaces each level unit with the player's own version looked up by unitKey. A slot keeps
    /// the level unit when it is null or the player lacks that key. With no MyLocalPlayer, the
    /// input array itself is returned.
    /// </summary>
    protected UnitData[] GetLocalArmy(UnitData[] lvlArmy)
    {
        UnitData[] retArmy;
        if (MyLocalPlayer.inst != null)
        {
            retArmy = new UnitData[lvlArmy.Length];
            for (int i = 0; i < lvlArmy.Length; i++)
            {
                UnitData unDat = lvlArmy[i];
                if (unDat != null)
                {
                    UnitSerData serData = MyLocalPlayer.inst.GetUnit(lvlArmy[i].settings.unitKey);
                    if (serData != null)
                    {
                        unDat = allArmy.GetUnitDataBySerData(serData);
                    }
                }
                retArmy[i] = unDat;
            }
        }
        else
            retArmy = lvlArmy;
        return retArmy;
    }
    /// <summary>
    /// Same lookup for one tower; the else branch only repeats the initial value.
    /// </summary>
    protected UnitData GetLocalTower(UnitData lvlTower)
    {
        UnitData retTower = lvlTower;
        if (MyLocalPlayer.inst != null)
        {
            if (lvlTower != null)
            {
                UnitSerData serData = MyLocalPlayer.inst.GetUnit(lvlTower.settings.unitKey);
                if (serData != null)
                {
                    retTower = allArmy.GetUnitDataBySerData(serData);
                }
            }

        }
        else
            retTower = lvlTower;
        return retTower;
    }

    /// <summary>
    /// Online, each team gets a result: -1 for the team that owned the fallen tower and 1 for the
    /// other, with armyPower 0. For example, if teams[0] loses its tower, the results are -1 and 1.
    /// Offline, GameOver gets the same sign from this client's point of view.
    /// </summary>
    public virtual void TowerDestroyed(BaseTower tower)
    {
        if (SparksNet.rt != null)
        {
            TeamResult[] result = new TeamResult[2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new TeamResult
                {
                    winResult = tower.team == teams[i] ? -1 : 1,
                    armyPower = 0
                };
            }
            SparksNet.rt.GameComlete(result);
        }
        else
        {
            GameOver(tower.team == myTeam ? -1 : 1);
        }
    }

    public virtual void GameOver(int result)
    {
        for (int i = 0; i < teams.Length; i++)
            teams[i].Disable();
        // Once gameOver is set, later PauseGame(false) calls no longer resume time.
        gameOver.Set(true);
        SoundCloud.inst.StopMusic(1);
        // The results screen reads collectedCoinsValue before ApplyCollectedCoins runs below.
        InGameUI.inst.winLose.ShowResults(myTeam.collectedCoinsValue, result);
        MyAnal.GameEnd(gameInfo.gameName);
        myTeam.ApplyCollectedCoins();
    }

    public void Quit()
    {
        // The leave event is only logged when the match had not already ended.
        if (!gameOver.value)
            MyAnal.GameLeft(gameInfo.gameName);
        if (SparksNet.rt != null)
        {
            SparksNet.rt.CloseRTSession();
        }
        else
        {
            SceneLoader.inst.LoadMainMenu("ToMap");
        }
    }

    public void ReadyToStart()
    {
        InGameUI.inst.briefWindow.Hide();
        if (SparksNet.rt != null)
        {
            // The wait overlay stays up until AllPlayersReady hides it.
            InGameUI.inst.wait.SetActive(true);
            SparksNet.rt.PlayerReady();
        }
        else
        {
            AllPlayersReady();
        }
    }

    public virtual void AllPlayersReady()
    {
        MyAnal.GameStart(gameInfo.gameName);
        // Does nothing to time scale if the match is already over, because PauseGame checks
        // gameOver.
        PauseGame(false);

        InGameUI.inst.wait.SetActive(false);
    }

    /// <summary>
    /// Asks the player for the next season and level indices; a level index of 0 or less quits
    /// instead. Does nothing without MyLocalPlayer.
    /// </summary>
    public virtual void NextLevel()
    {
        if (MyLocalPlayer.inst != null)
        {
            int season = MyLocalPlayer.inst.GetNextSeason();
            int nextLvl = MyLocalPlayer.inst.GetNextLvl();
            if (nextLvl > 0)
            {
                GameInfo sceneToLoad = MyLocalPlayer.inst.localLevels.seasons[season].lvls[nextLvl];
                SceneLoader.inst.LoadScene(sceneToLoad.sceneName, string.Empty);
            }
            else
            {
                Quit();
            }
        }
    }
    public void VoteToRestart()
    {
        if (SparksNet.rt != null)
        {
            SparksNet.rt.VoteToRestart();
        }
        else
        {
            Restart();
        }
    }

    /// <summary>
    /// Pause requests have no effect in a network session; only local play pauses.
    /// </summary>
    public void VoteToPauseGame(bool state)
    {
        if (SparksNet.rt != null)
        {
        }
        else
        {
            PauseGame(state);
        }
    }

    /// <summary>
    /// Pausing always applies, setting scale 0 before raising the event. Unpausing clears the event
    /// before restoring scale 1.
    /// </summary>
    public void PauseGame(bool state)
    {
        if (state)
        {
            TimeCtrl.SetScale(0, 0);
            pauseGame.Set(state);
        }
        else if (!gameOver.value)
        {
            pauseGame.Set(false);
            TimeCtrl.SetScale(0, 1);
        }
    }

    /// <summary>
    /// In network play, each session team's first player supplies the info. The color comes from
    /// the primary or secondary index depending on player.prime. In local play, team 1 is a mirror
    /// of the local player with colors swapped. For example, colors 3 and 7 give team 0 color 3 and
    /// the mirror color 7.
    /// </summary>
    protected virtual void InitPlayers()
    {
        switch (gameType)
        {
            case GameType.Network:
                // Reads as many session teams as exist and the first player of each; the teams
                // array holds two.
                RTPlayerInfo[][] playerTeams = SparksNet.rt.sessionInfo.teams;
                for (int t = 0; t < playerTeams.Length; t++)
                {
                    RTPlayerInfo player = playerTeams[t][0];
                    teams[t].playerInfo = player;
                    teams[t].color = playerColors.GetColor(player.prime ? player.primaryColorNum : player.secondaryColorNum);
                    teams[t].flagTexture = player.flagTexture;
                }
                break;
            case GameType.Local:
                teams[0].playerInfo = CreateLoclaPlayerInfo();
                PlayerInfo bot = CreateLoclaPlayerInfo();
                bot.dispName += " mirror";
                int tmpColNum = bot.primaryColorNum;
                bot.primaryColorNum = bot.secondaryColorNum;
                bot.secondaryColorNum = tmpColNum;
                teams[1].playerInfo = bot;
                for (int t = 0; t < teams.Length; t++)
                {
                    teams[t].color = playerColors.GetColor(teams[t].playerInfo.primaryColorNum);
                    teams[t].flagTexture = teams[t].playerInfo.flagTexture;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Builds fixed five-slot unit arrays, the same size as RandomAI's per-slot arrays. Units that
    /// are null or have an empty key become null slots. Each network team gets its own army, tower
    /// and pool entries.
    /// </summary>
    protected virtual void InitArmies()
    {

        switch (gameType)
        {
            case GameType.Network:
                {
                    RTPlayerInfo[][] playerTeams = SparksNet.rt.sessionInfo.teams;
                    for (int t = 0; t < playerTeams.Length; t++)
                    {
                        RTPlayerInfo player = playerTeams[t][0];
                        UnitData[] army = new UnitData[5];
                        for (int u = 0; u < player.army.units.Length; u++)
                        {
                            UnitSerData unitSer = player.army.units[u];
                            if (unitSer != null && unitSer.key != string.Empty)
                            { army[u] = allArmy.GetUnitDataBySerData(unitSer); }
                            else
                            { army[u] = null; }
                        }
                        teams[t].army = army;
                        teams[t].tower = InstTower(t, player.army.tower);
                        // Pools are registered per team army, so both teams' unit types are
                        // available.
                        PopulateUnitPool(army);
                    }
                    break;
                }
            case GameType.Local:
                {
                    int selArmyInd = MyLocalPlayer.inst.playerData.selectedArmy;
                    ArmySerData selectedArmy = MyLocalPlayer.inst.playerData.armies[selArmyInd];
                    UnitData[] armyData = new UnitData[5];
                    for (int u = 0; u < selectedArmy.units.Length; u++)
                    {
                        UnitSerData unitSer = selectedArmy.units[u];
                        if (unitSer != null && unitSer.key != string.Empty)
                        { armyData[u] = allArmy.GetUnitDataBySerData(unitSer); }
                        else
                        { armyData[u] = null; }
                    }
                    for (int t = 0; t < teams.Length; t++)
                    {
                        teams[t].tower = InstTower(t, selectedArmy.tower);
                        // Both local teams share one array instance and the same tower type, so
                        // the local match is symmetric.
                        teams[t].army = armyData;
                    }
                    // One registration covers both teams because they share the army.
                    PopulateUnitPool(armyData);
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Copies the selected army and the cosmetic fields from the local save data.
    /// </summary>
    protected PlayerInfo CreateLoclaPlayerInfo()
    {
        MyLocalPlayer.LocalPlayerSaveData plSdat = MyLocalPlayer.inst.playerData;
        return new PlayerInfo
        {
            dispName = plSdat.dispName,
            pictNum = plSdat.pictNum,
            army = plSdat.armies[plSdat.selectedArmy],
            primaryColorNum = plSdat.primaryColorNum,
            secondaryColorNum = plSdat.secondaryColorNum,
            level = plSdat.level,
            flagTexture = plSdat.flagTexture
        };
    }

    protected PlayerInfo CreatePlayerBySO(LocalPlayerSO playerSO)
    {
        return new PlayerInfo
        {
            dispName = playerSO.dispName,
            pictNum = playerSO.pictNum,
            army = playerSO.armies[playerSO.selectedArmy],
            primaryColorNum = playerSO.primaryColorNum,
            secondaryColorNum = playerSO.secondaryColorNum,
            level = playerSO.level,
            flagTexture = playerSO.flagTexture
        };
    }

    /// <summary>
    /// Parents the tower prefab under the place's anchor and zeroes its local offset. The net ids
    /// follow the side index, so place 1 gives "T1" and "C1".
    /// </summary>
    protected BaseTower InstTower(int place, UnitData unitData)
    {
        GameObject towerObj = Instantiate(unitData.settings.prefab, lvlObjs.towerPlaces[place]);
        towerObj.transform.localPosition = Const.V3_ZERO;
        BaseTower tower = towerObj.GetComponent<BaseTower>();
        tower.netId = "T" + place;
        if (tower.catapult != null)
        {
            tower.catapult.netId = "C" + place;
        }
        return tower;
    }

    protected BaseTower InstTower(int place, UnitSerData serData)
    {
        return InstTower(place, allArmy.GetUnitDataBySerData(serData));
    }

    protected void PopulateUnitPool(UnitData[] unitsData)
    {
        for (int i = 0; i < unitsData.Length; i++)
        {
            if (unitsData[i] != null)
            {
                BaseSettings settings = unitsData[i].settings;
                // Registers a pool per unit key with its prefab and a count of 3.
                lvlObjs.unitsPool.AddPool(settings.unitKey, settings.prefab, 3);
            }
        }
    }

    /// <summary>
    /// Online, this client's side comes from comparing each team's first player with myPlayer, and
    /// the camera side is true for team 0. Offline, the local player is always team 0.
    /// </summary>
    protected virtual void SetTeamSides()
    {
        if (SparksNet.rt != null)
        {
            if (SparksNet.rt.sessionInfo.teams[0][0] == SparksNet.rt.sessionInfo.myPlayer)
            {
                myTeam = teams[0];
                enemyTeam = teams[1];
                InGameUI.inst.camCtrl.SetCamSide(true);
            }
            if (SparksNet.rt.sessionInfo.teams[1][0] == SparksNet.rt.sessionInfo.myPlayer)
            {
                myTeam = teams[1];
                enemyTeam = teams[0];
                InGameUI.inst.camCtrl.SetCamSide(false);
            }
            rtLead = SparksNet.rt.sessionInfo.teams[0][0] == SparksNet.rt.sessionInfo.myPlayer;
        }
        else
        {
            myTeam = teams[0];
            enemyTeam = teams[1];
            InGameUI.inst.camCtrl.SetCamSide(true);
        }
        // The first tower UI always belongs to this client's team, whatever its side; only myTeam
        // gets spawner and catapult controls.
        myTeam.towerUI = InGameUI.inst.towerUis[0];
        enemyTeam.towerUI = InGameUI.inst.towerUis[1];
        myTeam.spawnerUI = InGameUI.inst.unitSpawnerUi;
        myTeam.catapultBut = InGameUI.inst.catapultBut;
    }

    /// <summary>
    /// Before the first Init, this falls through to a full Init. Afterwards it re-initializes the
    /// existing teams in place and restarts music, without rebuilding towers or armies.
    /// </summary>
    public virtual void Restart()
    {
        if (!initialized)
        {
            Init();
            return;
        }
        MyAnal.GameRestart(gameInfo.gameName);
        SoundCloud.inst.PlayMusic(1);
        for (int t = 0; t < teams.Length; t++)
        {
            teams[t].Init();
        }
        gameOver.Set(false);

        PauseGame(false);

        InGameUI.inst.winLose.Hide();
    }

    protected virtual void TeamsInit()
    {
        for (int t = 0; t < teams.Length; t++)
        {
            teams[t].Init();
        }
    }

    protected virtual void Init()
    {
        if (SparksNet.rt != null)
        {
            gameType = GameType.Network;
        }
        else
        {
            gameType = GameType.Local;
        }
        // The FirstGame preference marks the first match ever started on this device.
        if (PlayerPrefs.GetInt("FirstGame", 0) != 1)
        {
            MyAnal.FirstGameStart(gameInfo.gameName);
            PlayerPrefs.SetInt("FirstGame", 1);
        }

        // Time stays frozen until the players confirm readiness.
        PauseGame(true);

        SoundCloud.inst.PlayMusic(1, battleMusic);

        for (int t = 0; t < teams.Length; t++)
        {
            // Fresh Team objects take settings and spawner by index, so teamSets and
            // lvlObjs.spawners need at least two entries.
            teams[t] = new Team
            {
                settings = teamSets[t],
                spawner = lvlObjs.spawners[t],
                teamNum = t
            };
        }
        InitPlayers();
        InitArmies();
        SetTeamSides();
        // Team.Init runs only after sides and UI references have been assigned.
        TeamsInit();
        gameOver.Set(false);

        InGameUI.inst.winLose.SetState(false);
        // The brief window stays open until ReadyToStart hides it.
        InGameUI.inst.briefWindow.SetState(true);

        initialized = true;
    }

    void Start()
    {
        // Set before Init so code reached during setup can already use inst.
        inst = this;
        Init();
    }

    /// <summary>
    /// If the scene closes while paused, this restores time scale 1 so the frozen scale is not left
    /// behind.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (pauseGame.value)
        {
            pauseGame.Set(false);
            TimeCtrl.SetScale(0, 1);
        }
    }

    void Update()
    {

    }


}
