// Stand-in for UnityEngine.SpriteRenderer (Unity engine, not rebuilt): keeps the sprite it shows.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
