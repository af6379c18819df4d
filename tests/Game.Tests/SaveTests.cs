/*
 * Saves a profile and a game, rebuilds the player from the same prefs file and checks that both
 * come back. It also checks that save data cut short, or read with another id, is refused.
 * NewPlayer builds a MyLocalPlayer with empty data and the given defaults and expects it to become
 * MyLocalPlayer.inst. Drop destroys it and steps, so the next build starts without it.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static MyLocalPlayer NewPlayer(LocalPlayerSO defaults)
    {
        MyLocalPlayer player = null;
        Engine.Build(() =>
        {
            player = new GameObject("Player").AddComponent<MyLocalPlayer>();
            player.playerData = new MyLocalPlayer.LocalPlayerSaveData();
            player.gameSaveData = new MyLocalPlayer.GameSaveData();
            player.defaultPlayerSet = defaults;
        });
        Assert.Same(player, MyLocalPlayer.inst);
        return player;
    }

    static void Drop(MyLocalPlayer player)
    {
        // With only UnityEngine and System.IO imported, Object here is UnityEngine.Object.
        Object.Destroy(player.gameObject);
        Engine.Step();
    }

    // A save cut short, as a write broken off leaves it.
    static string Damage(string s)
    {
        // Keeps the first half: a 10-character string becomes its first 5.
        return s.Substring(0, s.Length / 2);
    }

    [Fact]
    public void ProfileAndSaveGameRoundTripAndDamagedDataIsRefused()
    {
        Engine.Reset();
        PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "SaveTests-" + System.Guid.NewGuid() + ".txt");
        LocalPlayerSO defaults = ScriptableObject.CreateInstance<LocalPlayerSO>();
        defaults.dispName = "Bob";
        // A tower at level 0 in the first army gives GetUnit a unit to find.
        defaults.armies[0].tower = new UnitSerData { key = "Tower", lvl = 0 };

        MyLocalPlayer player = NewPlayer(defaults);
        Assert.Equal("Bob", player.playerData.dispName);
        Assert.NotNull(player.GetUnit("Tower"));
        player.playerData.dispName = "Alice";
        player.gameSaveData.res[1] = 7;
        // Both the profile and the game save are written before the player is dropped.
        player.SavePlayerInst();
        player.SaveGameInstant();
        Drop(player);

        player = NewPlayer(defaults);
        Assert.Equal("Alice", player.playerData.dispName);
        Assert.Equal(7, player.gameSaveData.res[1]);
        Assert.Equal(0, player.GetUnit("Tower").lvl);

        string id = player.playerData.playerId;
        // GetSaveGame gives null both for a halved text and for an id other than the one
        // GetSerialized used.
        string save = MyLocalPlayer.GetSerialized(player.gameSaveData, id);
        Assert.Equal(7, MyLocalPlayer.GetSaveGame(save, id).res[1]);
        Assert.Null(MyLocalPlayer.GetSaveGame(Damage(save), id));
        Assert.Null(MyLocalPlayer.GetSaveGame(save, id + "x"));

        // With the stored profile halved, the next player falls back to the default name Bob,
        // while the game save still holds its 7.
        PlayerPrefs.SetString("Player_" + id, Damage(PlayerPrefs.GetString("Player_" + id)));
        Drop(player);
        player = NewPlayer(defaults);
        Assert.Equal("Bob", player.playerData.dispName);
        Assert.Equal(7, player.gameSaveData.res[1]);
        // The test's own prefs file is removed at the end.
        File.Delete(PlayerPrefs.filePath);
    }
}
