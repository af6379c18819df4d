using UnityEngine;

// the chest slots of the menu map: each slot shows the profile's chest of the same number
public class MenuChests : MonoBehaviour
{
    public Chest[] chests;

    void Update()
    {
        ChestInfo[] infos = SparksNet.inst.myPlayer.chests;
        for (int i = 0; i < chests.Length && i < infos.Length; i++)
        {
            if (infos[i] != null)
            {
                chests[i].UpdateChest(infos[i]);
            }
        }
    }
}
