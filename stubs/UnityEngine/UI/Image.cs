// Stand-in for UnityEngine.UI.Image (Unity UI, not rebuilt): sprite, colour and fill amount, kept, not drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }
}
