// saved as int: keep the order
public enum SyncState
{
    Local,
    Network,
    Synchronization,
    Synchronized
}
