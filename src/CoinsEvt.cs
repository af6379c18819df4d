/// <summary>
/// Coin event codes, numbered from 1: Spawn and Collect.
/// </summary>
public enum CoinsEvt
{
    Spawn = 1,
    Collect = 2
}
