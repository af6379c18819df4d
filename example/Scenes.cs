// The scene builders: each stands in for a Unity scene file and its assets, built in code.
using UnityEngine;

public static class Scenes
{
    public static void RegisterAll()
    {
        MenuScene.Register();
        Engine.RegisterScene("battle", BattleScene.Build);
        LevelScenes1.Register();
        LevelScenes2.Register();
        NetworkScene.Register();
        DevScenes.Register();
    }
}
