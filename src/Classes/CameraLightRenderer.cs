/*
 * Post-processes this camera's image. A second camera, LightCamera, renders into a half-resolution
 * temporary texture that is bound to a Hidden/NightRenderer material as _MaskTex. When NightValue
 * is above zero, each frame is blitted through that material with the night value and base color.
 * The texture is created on the first OnRenderImage, replaced when the screen size changes and
 * released in OnDestroy, and ExecuteInEditMode makes all of this run in the editor too.
 */
using UnityEngine;

namespace Game.Classes
{
    [ExecuteInEditMode]
    public class CameraLightRenderer : MonoBehaviour
    {
        /// <summary>
        /// Property IDs are resolved once, so the per-frame Set calls avoid string lookups.
        /// </summary>
        private readonly int _maskTextureId = Shader.PropertyToID("_MaskTex");
        private readonly int _nightValueId = Shader.PropertyToID("_NightValue");
        private readonly int _nightBaseColorId = Shader.PropertyToID("_NightBaseColor");
        private Camera _camera;

        // Used to check if the render texture should be re-created.
        private int _previousHeight;

        private int _previousWidth;
        private Material _material;
        private RenderTexture _renderTexture;
        public Camera LightCamera;
        public Color NightBaseColor;
        public float NightValue = 0f;

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            _material = new Material( Shader.Find("Hidden/NightRenderer") );
        }

        private void OnDestroy()
        {
            if (_renderTexture != null)
            {
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = null;
            }
        }

        public void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            if (_renderTexture == null)
            {
                // Integer halving: a 1920x1080 screen gives 960x540, and an odd width of 1921 also
                // gives 960.
                _renderTexture = RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0);
                LightCamera.targetTexture = _renderTexture;
                _previousWidth = Screen.width;
                _previousHeight = Screen.height;
                _material.SetTexture(_maskTextureId, _renderTexture);
            }

            // Compares the full screen size stored above, not the halved texture size, so any
            // resize swaps the texture, even 1920 to 1921 where the halved width stays 960.
            if (_previousWidth != Screen.width || _previousHeight != Screen.height)
            {
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0);
                LightCamera.targetTexture = _renderTexture;
                _previousWidth = Screen.width;
                _previousHeight = Screen.height;
                _material.SetTexture(_maskTextureId, _renderTexture);
            }

            if (LightCamera != null && src != null && _camera != null)
            {
                // Make the 2D Camera's movements match the 3D one.
                LightCamera.transform.position = transform.position;
                // Copying the orthographic size keeps the light texture covering the same view
                // extent as this camera.
                LightCamera.orthographicSize = _camera.orthographicSize;
                if (NightValue > 0f)
                {
                    _material.SetFloat(_nightValueId, NightValue);
                    _material.SetColor(_nightBaseColorId, NightBaseColor);
                    Graphics.Blit(src, dst, _material);   
                }
                else
                {
                    // With no night effect the frame is copied unchanged.
                    Graphics.Blit(src, dst);
                }
            }
        }
    }
}
