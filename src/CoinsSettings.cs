/*
 * A settings asset for coin spawning: how many coins each team gets, the spawn interval with its
 * jitter, and the value per coin with its spread.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "CoinsSpawnSet", menuName = "Settings/CoinsSpawnSet")]
public class CoinsSettings : ScriptableObject
{
    public int coinsPerTeam;
    public float spawnTime;
    public float spawnTimeDispersion;
    public int valuePerCoin;
    public int dispersion;

    public int GetCoinValue()
    {
        // Unity's integer Range excludes its maximum, so the +1 makes the spread symmetric; for
        // example, 10 with a dispersion of 2 gives 8 to 12.
        return valuePerCoin + UnityEngine.Random.Range(-dispersion, dispersion + 1);
    }
}
