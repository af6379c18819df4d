using System;
using UnityEngine;

// An object synced over the real-time session: its spawner key and id name it on every peer
public class NetObject : MonoBehaviour
{
    public enum Event
    {
        RangeAtack = 20,
        Reloaded = 21
    }

    public delegate void EventReceived(int evtIndex, byte[] evtData, int senderPeer);

    public string id;
    public string spawnerKey;
    public NetSpawner spawner;
    // the owner sends BuildDataForUpdate() periodically, the other peers get it in DataUpdatedEvt
    public bool rtObjAutoUpdate;

    public event EventReceived EventReceivedEvt;
    public Func<byte[]> BuildDataForUpdate;
    public Action<byte[]> DataUpdatedEvt;

    public void SendEvent(int evtIndex, byte[] evtData, bool reliable = false)
    {
        if (SparksNet.rt != null)
            SparksNet.rt.SendEvent(this, evtIndex, evtData, reliable);
    }

    public void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
    {
        if (EventReceivedEvt != null)
            EventReceivedEvt(evtIndex, evtData, senderPeer);
    }
}
