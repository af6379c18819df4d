using System.Collections.Generic;
using UnityEngine;

// Registry of net objects under one key (spawnerName), the same on every peer
public class NetSpawner : MonoBehaviour
{
    public delegate NetObject LostObjResolve(string netId, int senderPeer);

    public string spawnerName;

    // traffic for an id this spawner does not know: the game makes the object and returns it
    public event LostObjResolve LostObjResolver;

    Dictionary<string, NetObject> objects = new Dictionary<string, NetObject>();
    // ids of objects that are gone: late traffic for them is dropped, not resolved
    HashSet<string> removed = new HashSet<string>();
    /// <summary>
    /// Only ever grows, even across ResetSpawner, so this spawner never hands out the same
    /// generated id twice.
    /// </summary>
    int counter;

    public void Init()
    {
        if (SparksNet.rt != null)
            SparksNet.rt.AddSpawner(this);
    }

    // registers under a new id "<keyPrefix>_<n>"; a spawned object's id carries the player's peer id in its last part
    // ("<keyPrefix>_<peer>-<n>"), so that objects both players spawn at once differ and the part before the last '_'
    // stays the key prefix; the default spawner's objects are the scene's, under the same id on every peer
    public NetObject RegisterObj(GameObject obj, string keyPrefix)
    {
        // E.g. prefix "Arrow", peer 2, counter 0 gives "Arrow_2-0"; on the default spawner it
        // gives "Arrow_0".
        keyPrefix += "_";
        // Needs SparksNet.rt to be set.
        if (this != SparksNet.rt.defaultSpawner)
            keyPrefix += SparksNet.rt.sessionInfo.myPlayer.peerId + "-";
        string netId = keyPrefix + counter++;
        // Skips ids already taken, e.g. ones registered from another peer under the same pattern.
        while (objects.ContainsKey(netId))
            netId = keyPrefix + counter++;
        return Register(obj, netId);
    }

    // registers under an id that came from another peer
    public NetObject RegisterKnownObj(GameObject obj, string netId)
    {
        // Only a warning: the new object still takes over the id.
        if (GetNetObject(netId) != null)
            Debug.LogWarning("Net id " + netId + " of " + spawnerName + " is registered already");
        return Register(obj, netId);
    }

    // registers again under the given id, replacing what was there and the object's previous id
    public NetObject ReRegisterKnownObj(GameObject obj, string netId)
    {
        NetObject netObj = obj.GetComponent<NetObject>();
        // Unregister drops the old id only if its spawner still maps that id to this object, so a
        // newer object under it stays.
        if (netObj != null && netObj.spawner != null)
            netObj.spawner.UnregisterObject(netObj.id, netObj);
        return Register(obj, netId);
    }

    NetObject Register(GameObject obj, string netId)
    {
        NetObject netObj = obj.GetComponent<NetObject>();
        if (netObj == null)
            netObj = obj.AddComponent<NetObject>();
        netObj.id = netId;
        netObj.spawnerKey = spawnerName;
        netObj.spawner = this;
        objects[netId] = netObj;
        // Registering an id again lets its traffic resolve again.
        removed.Remove(netId);
        return netObj;
    }

    public NetObject GetNetObject(string netId)
    {
        NetObject netObj;
        // Unity's == also treats a destroyed NetObject as null, so a destroyed object still in the
        // map counts as missing.
        if (netId == null || !objects.TryGetValue(netId, out netObj) || netObj == null)
            return null;
        return netObj;
    }

    public NetObject ResolveObj(string netId, int senderPeer)
    {
        NetObject netObj = GetNetObject(netId);
        // Removed ids are checked before the resolver, so late traffic does not recreate the
        // object.
        if (netObj == null && removed.Contains(netId))
            return null;
        if (netObj == null && LostObjResolver != null)
            netObj = LostObjResolver(netId, senderPeer);
        if (netObj == null)
            Debug.LogWarning("Lost net object " + netId + " of " + spawnerName);
        return netObj;
    }

    public void UnregisterObject(string netId)
    {
        // Only ids that were registered are marked removed.
        if (netId != null && objects.Remove(netId))
            removed.Add(netId);
    }

    void UnregisterObject(string netId, NetObject netObj)
    {
        NetObject known;
        if (netId != null && objects.TryGetValue(netId, out known) && known == netObj)
            UnregisterObject(netId);
    }

    public void ResetSpawner()
    {
        // Every current id becomes removed, so traffic for the old objects is dropped until the id
        // is registered again.
        foreach (string netId in objects.Keys)
            removed.Add(netId);
        objects.Clear();
    }

    public void CollectUpdates(List<SparksRT.AutoUpdateClass> updates)
    {
        foreach (NetObject netObj in objects.Values)
        {
            // Only live, active and enabled objects that opted in and have a data builder are
            // sent.
            if (netObj != null && netObj.rtObjAutoUpdate && netObj.BuildDataForUpdate != null && netObj.isActiveAndEnabled)
                updates.Add(new SparksRT.AutoUpdateClass { spawnerKey = spawnerName, netId = netObj.id, data = netObj.BuildDataForUpdate() });
        }
    }

    void OnDestroy()
    {
        if (SparksNet.rt != null)
            SparksNet.rt.RemoveSpawner(this);
    }
}
