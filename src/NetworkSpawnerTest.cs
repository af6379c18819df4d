/*
 * Spawns pooled TestSyncObj objects and keeps them matched across networked peers. When
 * SparksNet.rt exists, Start registers this component as a network object that listens for events,
 * and sets up a NetSpawner with a resolver for ids it does not know. Spawn takes an object from
 * the pool, registers it with that spawner and broadcasts a spawn event carrying its pool key and
 * net id. A receiving peer, or the resolver, calls SpawnKnown to build the same object under that
 * id. EvtAll makes every object in the list send its event.
 */
using GameSparks;
using MessagePack;
using System.Collections.Generic;
using UnityEngine;

public class NetworkSpawnerTest : MonoBehaviour
{
    public PoolSet testPool;
    public string testKey;
    public Transform holder;
    private int counter;
    private NetSpawner netSpawner;
    private NetObject netObj;
    /// <summary>
    /// Holds every object spawned here, whether spawned locally or at another peer's request, so
    /// EvtAll can reach them all.
    /// </summary>
    private List<TestSyncObj> objlist = new List<TestSyncObj>();


    public void EvtAll()
    {
        if(objlist.Count>0)
        {
            foreach(var o in objlist)
            {
                o.SendEvt();
            }
        }
    }

    public void Spawn()
    {
      
        var inst = testPool.inst.GetObject(testKey,holder);
        GameObject go = inst.GetGameObject();
        var obj = go.GetComponent<TestSyncObj>();
        objlist.Add(obj);
        // When there is no NetSpawner, because SparksNet.rt was absent at Start, the object is
        // spawned but not registered.
        var nObj = netSpawner != null ? netSpawner.RegisterObj(go, testKey) : null;
        obj.Init();
        if (netObj != null)
        {
          
            
            var evtData = new SpawnEventData()
            {
                key = testKey,
                netId = nObj.id

            };
            // Event 1 is the spawn message. Its data is serialized with LZ4 MessagePack and then
            // encoded with a key string that must equal the one ReceiveEvent decodes with.
            netObj.SendEvent(1, SimpleCryptor.Encode(LZ4MessagePackSerializer.Serialize(evtData),"00000000"), false);
        }
        go.SetActive(true);

    }

    public NetObject SpawnKnown(string key, string netId)
    {

        var inst = testPool.inst.GetObject(key,holder);
        GameObject go = inst.GetGameObject();
        var obj = go.GetComponent<TestSyncObj>();
        objlist.Add(obj);
        // Registers the object under the id received from the other peer rather than one made
        // here.
        var nObj =  netSpawner.RegisterKnownObj(go, netId);
        obj.Init();

        go.SetActive(true);

        return nObj;
    }




    // Start is called before the first frame update
    void Start()
    {
        if (SparksNet.rt != null)
        {
            netObj = SparksNet.rt.defaultSpawner.RegisterObj(gameObject, "testSpawner");
            netObj.EventReceivedEvt += ReceiveEvent;

            netSpawner = GetComponent<NetSpawner>();
            if(netSpawner==null)
            {
                netSpawner =  gameObject.AddComponent<NetSpawner>();
            }

            // The name and the resolver are set before Init is called.
            netSpawner.spawnerName = "TO_SP";
            netSpawner.LostObjResolver += LostObjResolver;

            netSpawner.Init();
        }
    }

    /// <summary>
    /// Rebuilds an object the spawner was asked about but does not hold. The pool key is everything
    /// before the last underscore of netId, so "Archer_12" gives the key "Archer". A netId with no
    /// underscore makes LastIndexOf return -1, and Substring then throws.
    /// </summary>
    private NetObject LostObjResolver(string netId, int senderPeer)
    {
       
        var i =  netId.LastIndexOf('_');
        var key = netId.Substring(0, i);
        return SpawnKnown(key, netId);
        
        
    }

    private void OnDestroy()
    {
        if(netSpawner != null)
        {
            // Unhooks the resolver so the spawner no longer calls into this destroyed component.
            netSpawner.LostObjResolver -= LostObjResolver;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
      
        switch (evtIndex)
        {
            case 1://spawn
                
                // Reverses the steps in Spawn: it decodes with the same key string, then
                // deserializes with LZ4 MessagePack.
                var sdata = LZ4MessagePackSerializer.Deserialize<SpawnEventData>(SimpleCryptor.Decode(evtData, "00000000"));
                SpawnKnown(sdata.key, sdata.netId);
                break;
        }
    }

    /// <summary>
    /// Payload of event 1; the keys "0" and "1" must be the same on sender and receiver.
    /// </summary>
    [MessagePackObject]
    public class SpawnEventData
    {
        [Key("0")]
        public string key;
        [Key("1")]
        public string netId;

    }
}
