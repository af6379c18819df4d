/*
 * Asset listing the game's levels as GameInfo entries, grouped into an ordered list of seasons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Levels", menuName = "Settings/Levels")]
public class LevelsSO : ScriptableObject
{
    [Serializable]
    public class Season
    {
        public List<GameInfo> lvls;
    }

    public List<Season> seasons;
}
