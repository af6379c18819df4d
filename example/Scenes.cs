// The scene builders: each stands in for a Unity scene file and its assets, built in code.
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Each Register adds its scenes to Engine by name; NetworkScene also adds its action handler
    /// and status printer.
    /// </summary>
    public static void RegisterAll()
    {
        MenuScene.Register();
        Engine.RegisterScene("battle", BattleScene.Build);
        EarlyLevelScenes.Register();
        LaterLevelScenes.Register();
        NetworkScene.Register();
        DevScenes.Register();
    }
}
