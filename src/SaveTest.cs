/*
 * Context-menu commands for save tests; the delete command removes the SaveData key from
 * PlayerPrefs, clearing whatever was stored under it.
 */
using UnityEngine;

public class SaveTest : MonoBehaviour
{
    public string testData;
    public string testData2;
    public int intData;
    public string buf;
    [ContextMenu("fel")]
    public void Del()
    {
        PlayerPrefs.DeleteKey("SaveData");
    }
    [ContextMenu("save")]
    public void Save()
    {
    }
    [ContextMenu("load")]
    public void Load()
    {
    }

}
