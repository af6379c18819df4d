/*
 * Menu window switcher: ShowWindow activates the listed window whose GameObject name matches and
 * deactivates every other one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyMenus
{
    public class MenuManager : MonoBehaviour
    {
        public List<GameObject> windows = new List<GameObject>();

        void Start()
        {
            // a game that sends the player back to the map loads the menu with "ToMap"
            if (SceneLoader.inst.loadParam == "ToMap")
                ShowWindow("Map");
        }

        public void ShowWindow(string windowName)
        {
            // Collected across the whole loop, so every window is still set before the result is
            // logged.
            bool found = false;
            foreach (GameObject window in windows)
            {
                bool show = window.name == windowName;
                window.SetActive(show);
                // Windows sharing a name would all be shown; if no name matches, every window ends
                // up hidden and an error is logged.
                found |= show;
            }
            if (found)
            {
                Debug.Log("Menu window " + windowName);
            }
            else
            {
                Debug.LogError("No menu window " + windowName);
            }
        }
    }
}
