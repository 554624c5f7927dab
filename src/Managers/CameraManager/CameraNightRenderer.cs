/*
 * Renders a light camera, the main camera's first child, into a half-resolution temporary texture
 * during each late update. That texture is handed to the Night post-processing effect as its mask.
 * Construct finds the effect through the volume keyed by the hash of "night" and disables the
 * light camera, so it renders only when called here. The texture is reallocated when the screen
 * size changes and released on destroy. GetValue and SetValue read and write the effect's night
 * value, falling back to 0 or doing nothing when there is no volume.
 */
using Frost;
using Game.Effects;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class CameraNightRenderer : MonoBehaviour
    {
        private Camera _lightCamera;
        private Camera _mainCamera;
        private Night _nightEffect;
        private PostProcessingManager _postProcessingManager;

        private int _previousHeight;
        private int _previousWidth;
        private RenderTexture _renderTexture;

        [Inject]
        public void Construct(MainCamera mainCamera, PostProcessingManager postProcessingManager)
        {
            _postProcessingManager = postProcessingManager;
            // The ?. chain leaves this null when the volume or profile is missing, and every later
            // use checks for null.
            _nightEffect = _postProcessingManager.GetVolume(Animator.StringToHash("night"))?.profile?.GetSetting<Night>();
            _lightCamera = mainCamera.GetView().transform.GetChild(0).GetComponent<Camera>();
            _mainCamera = mainCamera.GetView();
            // Disabled so Unity does not render it on its own. OnRenderImageLate renders it
            // manually after aligning it with the main camera.
            _lightCamera.enabled = false;
        }

        public float GetValue()
        {
            // Returns 0 when no night effect was found.
            return _nightEffect?.NightValue.value ?? 0;
        }

        public void SetValue(float value)
        {
            if (_nightEffect != null) _nightEffect.NightValue.value = value;
        }

        /// <summary>
        /// The texture is a temporary one, so it goes back to Unity's pool instead of being
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_renderTexture != null)
            {
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = null;
            }
        }

        public void LateUpdate()
        {
            OnRenderImageLate();
        }

        public void OnRenderImageLate()
        {
            // Skips screens of 10 pixels or less in either dimension, where halving would give a
            // texture 5 pixels wide or smaller.
            if (Screen.width > 10 && Screen.height > 10 && _lightCamera != null && _mainCamera != null)
            {
                if (_renderTexture == null)
                {
                    // Half the screen size with no depth buffer; a 1920×1080 screen gives 960×540.
                    _renderTexture =
                        RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0, RenderTextureFormat.ARGB32);
                    _lightCamera.targetTexture = _renderTexture;
                    _previousWidth = Screen.width;
                    _previousHeight = Screen.height;
                    // Without a night volume there is no mask to set.
                    if (_nightEffect != null) _nightEffect.MaskTexture.value = _renderTexture;
                }

                // Releases the old texture before allocating the new one, then points both the
                // camera and the effect's mask at the new texture.
                if (_previousWidth != Screen.width || _previousHeight != Screen.height)
                {
                    RenderTexture.ReleaseTemporary(_renderTexture);
                    _renderTexture =
                        RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0, RenderTextureFormat.ARGB32);
                    _lightCamera.targetTexture = _renderTexture;
                    _previousWidth = Screen.width;
                    _previousHeight = Screen.height;
                    if (_nightEffect != null) _nightEffect.MaskTexture.value = _renderTexture;
                }

                // Copying position and orthographic size keeps the light texture aligned pixel for
                // pixel with the main view.
                _lightCamera.transform.position = _mainCamera.transform.position;
                _lightCamera.orthographicSize = _mainCamera.orthographicSize;

                _lightCamera.Render();
            }
        }
    }
}
