/*
 * Steps the main view's zoom between four fixed orthographic sizes, from the widest, 12, to the
 * closest, 7.5. It remembers the chosen index in PlayerPrefs under "_zoomMode", defaulting to
 * index 2, which is size 9.5. The constructor applies the saved step instantly. The step methods
 * move one index and ease over time 1.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class MainCamera : IInitializable
    {
        private readonly CameraView _cameraView;

        private int _currentZoomMode;
        private readonly float[] _zoomModes = {12f, 10.5f, 9.5f, 7.5f};

        public MainCamera(CameraView cameraView)
        {
            _cameraView = cameraView;
            _currentZoomMode = PlayerPrefs.GetInt("_zoomMode", 2);
            // Time 0 makes CameraView apply the saved size immediately rather than easing.
            UpdateZoom(0);
        }

        public void Initialize()
        {
        }

        internal void OnScreenSizeChanged()
        {
        }

        public void Zoom(float value, float time)
        {
            _cameraView.Zoom(value, time);
        }

        /// <summary>
        /// Returns the Unity Camera, not the CameraView wrapper.
        /// </summary>
        public Camera GetView()
        {
            return _cameraView.GetUnityView();
        }

        /// <summary>
        /// A lower index is a larger orthographic size, so "out" moves toward 12. At index 0 the
        /// size is simply re-applied.
        /// </summary>
        public void StepZoomOut()
        {
            if (_currentZoomMode > 0)
                _currentZoomMode--;
            UpdateZoom();
        }

        public bool CanZoomOut()
        {
            return _currentZoomMode > 0;
        }

        public void StepZoomIn()
        {
            if (_currentZoomMode < _zoomModes.Length - 1)
                _currentZoomMode++;
            UpdateZoom();
        }

        private void UpdateZoom(float time = 1.0f)
        {
            PlayerPrefs.SetInt("_zoomMode", _currentZoomMode);
            PlayerPrefs.Save();
            // Keeps the lookup in range when the stored index is outside 0–3; a saved 7, for
            // example, becomes index 3, size 7.5.
            if (_currentZoomMode < 0)
            {
                _currentZoomMode = 0;
            }
            else if (_currentZoomMode >= _zoomModes.Length)
            {
                _currentZoomMode = _zoomModes.Length - 1;
            }

            _cameraView.Zoom(_zoomModes[_currentZoomMode], time);
        }

        public bool CanZoomIn()
        {
            return _currentZoomMode < _zoomModes.Length - 1;
        }
    }
}
