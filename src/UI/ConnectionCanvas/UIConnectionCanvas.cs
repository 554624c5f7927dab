/*
 * At injection, assigns the interface camera's underlying Unity camera as this canvas's
 * worldCamera. That is the camera a screen-space-camera or world-space canvas renders or raycasts
 * with.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using Zenject;

namespace Game.UI.ConnectionCanvas
{
    public class UIConnectionCanvas : MonoBehaviour
    {
        private InterfaceCamera _camera;
        private Canvas _canvas;
        public void Awake()
        {
        }

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera, Canvas canvas)
        {
            _camera = interfaceCamera;
            _canvas = canvas;
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        public void OnDestroy()
        {
        }
    }
}
