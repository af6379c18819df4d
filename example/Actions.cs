// The player's actions: each is the call that the scene's button or pointer would make.
public static class Actions
{
    public static bool Do(string verb, string[] args)
    {
        return false;
    }

    // One status line a second.
    public static void Status()
    {
    }
}
