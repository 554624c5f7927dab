/*
 * Global canvas root: on injection it stores the interface camera and its Canvas, and sets the
 * canvas's world camera to that camera's Unity view.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    public class UIGlobalCanvas : MonoBehaviour
    {
        private InterfaceCamera _camera;
        private Canvas _canvas;

        public void Awake()
        {
        }

        [Inject]
        public void Construct(
            InterfaceCamera interfaceCamera,
            Canvas canvas
        )
        {
            _camera = interfaceCamera;
            _canvas = canvas;

            // The installer restricts the Canvas binding to this class and supplies this object's
            // own Canvas component.
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        public void OnDestroy()
        {
        }
    }
}
