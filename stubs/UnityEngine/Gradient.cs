// Stand-in for UnityEngine.Gradient (Unity engine, not rebuilt): colour and alpha keys blended linearly.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public arrays here, so editing an element changes the gradient. Unity's
        /// colorKeys and alphaKeys properties return copies, so only assigning the property takes
        /// effect.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = colorKeys[0].color;
            for (int i = 1; i < colorKeys.Length; i++)
            {
                GradientColorKey a = colorKeys[i - 1], b = colorKeys[i];
                if (time >= b.time)
                    c = b.color;
                else if (time > a.time)
                    c = Color.Lerp(a.color, b.color, (time - a.time) / (b.time - a.time));
            }
            float alpha = alphaKeys[0].alpha;
            for (int i = 1; i < alphaKeys.Length; i++)
            {
                GradientAlphaKey a = alphaKeys[i - 1], b = alphaKeys[i];
                if (time >= b.time)
                    alpha = b.alpha;
                else if (time > a.time)
                    alpha = Mathf.Lerp(a.alpha, b.alpha, (time - a.time) / (b.time - a.time));
            }
            c.a = alpha;
            return c;
        }
    }
}
