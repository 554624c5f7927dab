/*
 * Wraps a Unity Camera and eases its orthographic size toward the target that Zoom sets. Each
 * Update moves the size at rate 5·deltaTime and snaps it once within 0.02. Zoom with time under
 * 0.01 jumps at once. The target starts at 9, and Dispose destroys the whole game object.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Game.Managers.CameraManager
{
    public class CameraView : MonoBehaviour, IDisposable
    {
        private Camera _camera;
        private ObscuredFloat _currentOrthoSize = 9f;

        public void Dispose()
        {
            Destroy(gameObject);
        }

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            _camera.orthographicSize = _currentOrthoSize;
        }

        public void Zoom(float value, float time)
        {
            _currentOrthoSize = value;

            // Time only decides between an instant jump and easing. Before Awake the camera is
            // null, so only the target is stored and Update eases toward it.
            if (time < 0.01f && _camera != null) _camera.orthographicSize = _currentOrthoSize;
        }

        private void Update()
        {
            // Trace: size 12, target 9.5, deltaTime 0.02 gives 12 + (9.5 − 12)·0.1 = 11.75 for
            // this frame.
            if (Math.Abs(_camera.orthographicSize - _currentOrthoSize) <= 0.01f) return;
            _camera.orthographicSize =
                Mathf.Lerp(_camera.orthographicSize, _currentOrthoSize, Time.deltaTime * 5.00f);
            if (Math.Abs(_camera.orthographicSize - _currentOrthoSize) < 0.02f)
            {
                _camera.orthographicSize = _currentOrthoSize;
            }
        }

        public Camera GetUnityView()
        {
            return _camera;
        }
    }
}
