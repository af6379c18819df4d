/*
 * Keeps a single loader alive across scene loads. LoadScene stores its parameter in loadParam
 * before switching scenes, so code in the loaded scene can read it from the surviving instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Lives across scenes and carries what the next scene is asked to open
public class SceneLoader : MonoBehaviour
{
    public static SceneLoader inst;

    public string menuScene = "menu";
    public string loadParam;

    void Awake()
    {
        if (inst != null && inst != this)
        {
            Destroy(gameObject);
            return;
        }
        inst = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string sceneName, string param)
    {
        loadParam = param;
        SceneManager.LoadScene(sceneName);
    }

    public void LoadMainMenu(string menuWindow)
    {
        LoadScene(menuScene, menuWindow);
    }
}
