// Stand-in for UnityEngine.SendMessageOptions (Unity engine, not rebuilt).
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
