/*
 * Static analytics hooks for game start, end, leave and restart, and for spent coins; each writes
 * one Debug.Log line tagged "[Analytics]" with the event name and its parameter, such as
 * "[Analytics] SpentCoins 50".
 */
using UnityEngine;

public static class MyAnal
{
    public static void FirstGameStart(string gameName)
    {
        Log("FirstGameStart", gameName);
    }

    public static void GameStart(string gameName)
    {
        Log("GameStart", gameName);
    }

    public static void GameEnd(string gameName)
    {
        Log("GameEnd", gameName);
    }

    public static void GameLeft(string gameName)
    {
        Log("GameLeft", gameName);
    }

    public static void GameRestart(string gameName)
    {
        Log("GameRestart", gameName);
    }

    public static void SpentCoins(int coins)
    {
        Log("SpentCoins", coins.ToString());
    }

    static void Log(string evt, string param)
    {
        Debug.Log("[Analytics] " + evt + " " + param);
    }
}
