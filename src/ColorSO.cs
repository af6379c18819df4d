/*
 * Asset holding a colour palette; GetColor returns the entry at a given index, such as a player's
 * colour number.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Colors", menuName = "Settings/Colors")]
public class ColorSO : ScriptableObject
{
    public Color[] colors;

    public Color GetColor(int colorNum)
    {
        return colors[colorNum];
    }
}
