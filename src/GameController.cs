/*
 * A level game controller that extends BaseGameController. Network games, and local games in
 * mirror mode with a local player present, defer player and army setup to the base class. Other
 * local games build the players and armies from level assets instead: the local player (or a
 * preset) faces lvlEnemy, and the enemy's colors are swapped if they clash. The controller also
 * binds each team to its coins collector and starts the spawners: only the own team's in network
 * games, both in local games. Restart reinitializes the watch towers and collectors, AIs start
 * only without a network runtime, and a win with a SparksNet instance adds a chest.
 */
using UnityEngine;

public class GameController : BaseGameController
{
    [Space(5)]
    [Header("lvl settings")]
    public bool mirrorGame = false;
    public BaseAI[] ais;
    public CoinsCollector[] coinsCollectors;
    public CoinsSettings coinsSet;
    public LocalPlayerSO lvlEnemy;
    public ArmySerData[] lvlArmies;

    protected override void InitPlayers()
    {
        switch (gameType)
        {
            case GameType.Network:
                base.InitPlayers();
                break;
            case GameType.Local:
                if (mirrorGame && (MyLocalPlayer.inst != null))
                {
                    base.InitPlayers();
                }
                else
                {
                    if (MyLocalPlayer.inst != null)
                    {
                        teams[0].playerInfo = CreateLoclaPlayerInfo();
                    }
                    else
                    {
                        teams[0].playerInfo = CreatePlayerBySO(localPlayer);
                    }
                    PlayerInfo info = CreatePlayerBySO(lvlEnemy);
                    // If both players share a primary color, the enemy's primary and secondary
                    // colors are swapped. For example, enemy 3/5 against player 3 becomes 5/3.
                    if (info.primaryColorNum == teams[0].playerInfo.primaryColorNum)
                    {
                        int c = info.primaryColorNum;
                        info.primaryColorNum = info.secondaryColorNum;
                        info.secondaryColorNum = c;
                    }
                    teams[1].playerInfo = info;
                    for (int i = 0; i < teams.Length; i++)
                    {
                        teams[i].color = playerColors.GetColor(teams[i].playerInfo.primaryColorNum);
                        teams[i].flagTexture = teams[i].playerInfo.flagTexture;
                    }
                }
                break;
            default:
                break;
        }
    }

    protected override void InitArmies()
    {
        switch (gameType)
        {
            case GameType.Network:
                base.InitArmies();
                break;
            case GameType.Local:
                if (mirrorGame && (MyLocalPlayer.inst != null))
                {
                    base.InitArmies();
                }
                else
                {
                    // Army i goes to team i, so lvlArmies must not have more entries than teams.
                    for (int i = 0; i < lvlArmies.Length; i++)
                    {
                        ArmySerData armyData = lvlArmies[i];
                        // Each army gets five unit slots. Entries that are null or have an empty
                        // key leave their slot null.
                        UnitData[] army = new UnitData[5];

                        for (int u = 0; u < armyData.units.Length; u++)
                        {
                            UnitSerData aUnit = armyData.units[u];
                            if ((aUnit != null) && (aUnit.key != string.Empty))
                            {
                                army[u] = allArmy.GetUnitDataBySerData(aUnit);
                            }
                            else
                            {
                                army[u] = null;
                            }
                        }
                        teams[i].tower = InstTower(i, armyData.tower);
                        teams[i].army = army;
                        // The unit pool is filled after the team's tower and army are assigned.
                        PopulateUnitPool(army);
                    }
                }
                break;
            default:
                break;
        }
    }

    public override void GameOver(int result)
    {
        base.GameOver(result);
        // A chest is added only for a positive result and only when a SparksNet instance exists.
        if ((SparksNet.inst != null) && (result > 0))
        {
            SparksNet.inst.myPlayer.AddChest(0);
        }
    }

    public override void Restart()
    {
        base.Restart();

        foreach (WatchTowerCtrl tower in lvlObjs.watchTowers)
        {
            tower.Init();
        }

        // Both collectors are reinitialized, but the spawner is restarted for the enemy only in
        // local games. In network games the other side's coins arrive through network events.
        myTeam.coinsCollector.Init(coinsSet);
        enemyTeam.coinsCollector.Init(coinsSet);

        switch (gameType)
        {
            case GameType.Network:
                myTeam.coinsCollector.StartSpawner();
                break;
            case GameType.Local:
                myTeam.coinsCollector.StartSpawner();
                enemyTeam.coinsCollector.StartSpawner();
                break;
            default:
                break;
        }
    }

    protected override void TeamsInit()
    {
        // Collectors are matched to teams by index and given their team back-reference before
        // base.TeamsInit runs.
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].coinsCollector = coinsCollectors[i];
            teams[i].coinsCollector.team = teams[i];
            teams[i].coinsCollector.Init(coinsSet);
        }

        base.TeamsInit();

        switch (gameType)
        {
            case GameType.Network:
                myTeam.coinsCollector.StartSpawner();
                break;
            case GameType.Local:
                myTeam.coinsCollector.StartSpawner();
                enemyTeam.coinsCollector.StartSpawner();
                break;
            default:
                break;
        }

    }

    protected override void Init()
    {
        base.Init();

        // Centers the camera on the player's own tower, passing 10 as the second argument.
        CameraController.inst.ShowPosition(myTeam.tower.transform.position, 10f);
        // AIs run only offline. Both entries of ais are read, so the array needs at least two
        // slots, and a null entry simply skips that side.
        if (SparksNet.rt == null)
        {
            if (ais[0] != null)
                ais[0].Init(myTeam, enemyTeam);
            if (ais[1] != null)
                ais[1].Init(enemyTeam, myTeam);
        }
        foreach (WatchTowerCtrl tower in lvlObjs.watchTowers)
        {
            tower.Init();
        }
    }
}
