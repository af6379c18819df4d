/*
 * Manages one team's coins. A coroutine spawns coins at random intervals and at random points
 * inside a polygon, up to coinsPerTeam, with each coin stored in a slot indexed by its spawn
 * number. Spawns and pickups are mirrored over the network. When a network runtime exists, locally
 * triggered actions go ahead only for the local team's collector; they are serialized with
 * MessagePack and sent through the NetObject. Received events replay the same methods with net set
 * to true, which skips both the ownership check and the resend. Init must be called before
 * StartSpawner.
 */
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;
using UnityEngine.Events;

public class CoinsCollector : MonoBehaviour
{
    public string netId;

    public PoolSet coinsPool;

    public PolygonCollider2D spawnPlace;

    public Team team;

    CoinsSettings coinsSet;

    CoinCtrl[] coins;

    public int spawnNum;

    NetObject netObj;

    Coroutine coinSpawner;

    /// <summary>
    /// Returns any existing coins, then allocates a fresh slot array. The net object is registered
    /// only while netObj is null, so the event handler is subscribed a single time.
    /// </summary>
    public void Init(CoinsSettings _coinsSet)
    {
        Deinit();

        coinsSet = _coinsSet;

        coins = new CoinCtrl[coinsSet.coinsPerTeam];

        spawnNum = 0;

        if (SparksNet.rt != null && ( netObj == null))
        {
            netObj = SparksNet.rt.defaultSpawner.ReRegisterKnownObj(gameObject, netId);
            netObj.EventReceivedEvt += ReceiveEvent;
        }
    }

    /// <summary>
    /// Returns the current coins and resets numbering to slot 0 before launching a new spawner
    /// coroutine.
    /// </summary>
    public void StartSpawner()
    {
        Deinit();
        spawnNum = 0;
        if (coinSpawner != null)
        { 
            StopCoroutine(coinSpawner);
            coinSpawner = null;
        }
        coinSpawner = StartCoroutine(CoinSpawner());
    }

    public void StopSpawner()
    {
        if (coinSpawner != null)
        {
            StopCoroutine(coinSpawner);
            coinSpawner = null;
        }
    }

    public void Deinit()
    {
        if (coins != null)
        {
            for (int i = 0; i < coins.Length; i++)
            {
                if (coins[i] != null)
                {
                    coins[i].Deinit();
                }
            }
        }
        if (coinSpawner != null)
        {
            StopCoroutine(coinSpawner);
            coinSpawner = null;
        }
    }

    IEnumerator CoinSpawner()
    {
        while (true)
        {
            // For example, a spawnTime of 5 with a dispersion of 1 waits 4 to 6 seconds. During
            // game over the loop keeps running but skips spawning.
            float waitTime = coinsSet.spawnTime + UnityEngine.Random.Range(-coinsSet.spawnTimeDispersion, coinsSet.spawnTimeDispersion);
            yield return new WaitForSeconds(waitTime);
            if (!BaseGameController.inst.gameOver.value)
                Spawn();
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void Spawn()
    {
        if (spawnNum >= coinsSet.coinsPerTeam)
        {
            return;
        }

        Vector2 ext = spawnPlace.bounds.extents;
        Vector2 place;
        // Rejection sampling: a point is picked uniformly in the collider's bounding box, and the
        // pick is retried until it falls inside the polygon.
        do
        {
            place.x = UnityEngine.Random.Range(-ext.x, ext.x);
            place.y = UnityEngine.Random.Range(-ext.y, ext.y);
            place += (Vector2)spawnPlace.bounds.center;
        }
        while (!spawnPlace.OverlapPoint(place));

        int val = coinsSet.GetCoinValue();

        SpawnCoinToPlace(spawnNum, val, place);

        spawnNum++;
    }

    public void SpawnCoinToPlace(int num, int value, Vector2 spawnPoint, bool net = false)
    {
        // Locally triggered spawns on a networked game happen only for the local team. That
        // collector announces the spawn to peers before creating the coin itself.
        if (!net)
        {
            if ((team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
            {
                return;
            }

            if (netObj != null)
            {
                SpawnEvtSend(num, value, spawnPoint);
            }
        }

        // An occupied slot means this coin already exists, so a repeated spawn for the same number
        // is ignored.
        if (coins[num] != null)
            return;

        IPoolable obj = coinsPool.inst.GetObject("Coin");
        CoinCtrl coin = obj.GetComp<CoinCtrl>();
        coin.transform.position = spawnPoint;
        coin.Init(num, value, this);
        coins[num] = coin;
    }

    void SpawnEvtSend(int num, int value, Vector2 spawnPoint)
    {
        SpawnEvtClass evtData = new SpawnEvtClass { num = num, value = value, place = spawnPoint };
        byte[] evtDataBytes = MessagePackSerializer.Serialize(evtData);
        netObj.SendEvent((int)CoinsEvt.Spawn, evtDataBytes);
    }

    void SpawnEvt(SpawnEvtClass spawnData)
    {
        SpawnCoinToPlace(spawnData.num, spawnData.value, spawnData.place, true);
    }

    public void Collect(CoinCtrl coin, Team pickTeam)
    {
        Collect(coin.number, coin.value, coin.transform.position, pickTeam);
    }

    void Collect(int coinNum, int value, Vector2 place, Team pickTeam, bool net = false)
    {
        // Uses the same ownership rule as spawning: with a network runtime present, only the local
        // team's collector initiates and broadcasts a pickup.
        if (!net)
        {
            if ((team != BaseGameController.inst.myTeam) && (SparksNet.rt != null))
            {
                return;
            }

            if (netObj != null)
            {
                CollectEvtSend(coins[coinNum], pickTeam.teamNum);
            }
        }

        // If a pickup event arrives for a coin never spawned here, the coin is created at the
        // reported place so the team receives a real coin object.
        if (coins[coinNum] == null)
        {
            IPoolable obj = coinsPool.inst.GetObject("Coin");
            CoinCtrl _coin = obj.GetComp<CoinCtrl>();
            _coin.transform.position = place;
            _coin.Init(coinNum, value, this);

            coins[coinNum] = _coin;
        }
        pickTeam.CoinCollected(coins[coinNum]);
    }

    void CollectEvtSend(CoinCtrl coin, int _teamNum)
    {
        CollectEvtClass evtData = new CollectEvtClass { num = coin.number, value = coin.value, place = coin.transform.position, teamNum = _teamNum };
        byte[] evtDataBytes = MessagePackSerializer.Serialize(evtData);
        netObj.SendEvent((int)CoinsEvt.Collect, evtDataBytes);
    }

    void CollectEvt(CollectEvtClass collectData)
    {
        Collect(collectData.num, collectData.value, collectData.place, BaseGameController.inst.GetTeamByNum(collectData.teamNum), true);
    }

    /// <summary>
    /// Dispatches on the event index sent with the payload. Unknown indices are logged as errors
    /// and otherwise ignored.
    /// </summary>
    void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        switch (evtIndex)
        {
            case (int)CoinsEvt.Spawn:
                {
                    SpawnEvtClass spawnData = MessagePackSerializer.Deserialize<SpawnEvtClass>(evtData);
                    SpawnEvt(spawnData);
                }
                break;
            case (int)CoinsEvt.Collect:
                {
                    CollectEvtClass collectData = MessagePackSerializer.Deserialize<CollectEvtClass>(evtData);
                    CollectEvt(collectData);
                }
                break;
            default:
                Debug.LogError("Wrong event index " + evtIndex + " in " + gameObject.name);
                break;
        }
    }

    /// <summary>
    /// The Key attributes fix each field's position in the serialized data, so sender and receiver
    /// must keep the same keys.
    /// </summary>
    [MessagePackObject]
    public class SpawnEvtClass
    {
        [Key("0")] 
        public int num;
        [Key("1")]
        public int value;
        [Key("2")]
        public Vector2 place;
    }

    [MessagePackObject]
    public class CollectEvtClass
    {
        [Key("0")]
        public int num;
        [Key("1")]
        public int value;
        [Key("2")]
        public Vector2 place;
        [Key("3")]
        public int teamNum;
    }
}
