// Stand-in for UnityEngine.Events.UnityEvent (Unity engine, not rebuilt): listeners added at run time.
namespace UnityEngine.Events
{
    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call)
        {
            calls += call;
        }

        public void Invoke()
        {
            if (calls != null)
                calls();
        }
    }
}
