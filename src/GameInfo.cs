/*
 * Asset holding a game's internal name, scene name, display name and description.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameInfo", menuName = "Settings/GameInfo")]
public class GameInfo : ScriptableObject
{
    public string gameName;
    public string sceneName;
    [Space(5)]
    public string dispName;
    [TextArea]
    public string description;
}
