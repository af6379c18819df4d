/// <summary>
/// Byte-backed event code enum whose one value, spawn, is 1.
/// </summary>
public enum SpawnEvents : byte
{
    spawn = 1
}
