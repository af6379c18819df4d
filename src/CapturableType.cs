/// <summary>
/// Kinds that an ICapturable reports from GetCapturableType; WATCH_TOWER is the only one.
/// </summary>
public enum CapturableType
{
    WATCH_TOWER
}
