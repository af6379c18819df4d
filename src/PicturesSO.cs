/*
 * Asset holding a list of pictures; GetPict returns the sprite at a number, such as a player's
 * pictNum.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Pictures", menuName = "Settings/Pictures")]
public class PicturesSO : ScriptableObject
{
    public Sprite[] pictures;

    public Sprite GetPict(int num)
    {
        return pictures[num];
    }
}
