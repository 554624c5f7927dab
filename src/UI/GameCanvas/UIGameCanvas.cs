/*
 * Wraps the game canvas: Zenject injects the interface camera, canvas and raycaster, this class
 * points the canvas at that camera's view, and other code reads the canvas and raycaster through
 * the getters.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.GameCanvas
{
    public class UIGameCanvas : MonoBehaviour
    {
        private InterfaceCamera _camera;
        private Canvas _canvas;
        private GraphicRaycaster _graphicRaycaster;

        public void Awake()
        {
        }

        [Inject]
        public void Construct(
            InterfaceCamera interfaceCamera,
            Canvas canvas,
            GraphicRaycaster graphicRaycaster
        )
        {
            _camera = interfaceCamera;
            _graphicRaycaster = graphicRaycaster;
            _canvas = canvas;

            // This links the canvas to the interface camera's Unity camera, so it must come after
            // the fields are assigned.
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        public GraphicRaycaster GetGraphicRaycaster()
        {
            return _graphicRaycaster;
        }

        public Canvas GetCanvas()
        {
            return _canvas;
        }

        public void OnDestroy()
        {
        }
    }
}
