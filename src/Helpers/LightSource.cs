using UnityEngine;

namespace Game.Helpers
{
    /// <summary>
    /// A light drawn as a sprite; its alpha follows its owner's visibility.
    /// </summary>
    public class LightSource : MonoBehaviour
    {
        private float _baseAlpha = -1f;

        public SpriteRenderer Renderer;

        public void SetAlpha(float alpha)
        {
            // The sprite's own alpha is the full light, scaled by the given one.
            Color color = Renderer.color;
            if (_baseAlpha < 0f)
            {
                _baseAlpha = color.a;
            }

            color.a = _baseAlpha * alpha;
            Renderer.color = color;
        }
    }
}
