/*
 * Lava tuning: damage range, seconds between hits, and the filter used to find overlapping
 * targets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Lava", menuName = "Settings/Lava")]
public class LavaSet : ScriptableObject
{
    public float dmgMin;
    public float dmgMax;
    public float dmgPeriod;

    public ContactFilter2D contFilter;
}
