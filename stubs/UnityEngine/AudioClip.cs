// Stand-in for UnityEngine.AudioClip (Unity engine, not rebuilt): a placeholder sound asset with a name and a length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>
        /// Unity's AudioClip has no public constructor; there clips come from AudioClip.Create or
        /// from assets.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }
}
