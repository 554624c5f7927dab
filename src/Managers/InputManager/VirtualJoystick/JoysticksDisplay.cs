/*
 * Maps screen positions into the joystick display's canvas space and tests whether this display is
 * the first UI element under a screen point, using the interface camera and the game canvas's
 * raycaster.
 */
using System.Collections.Generic;
using Game.Managers.CameraManager;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.Managers.InputManager.VirtualJoystick
{
    public class JoysticksDisplay : MonoBehaviour
    {
        private InterfaceCamera _interfaceCamera;

        private RectTransform _canvas;

        private UIGameCanvas _uiGameCanvas;

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera, UIGameCanvas uiGameCanvas)
        {
            _interfaceCamera = interfaceCamera;
            _canvas = GetComponent<RectTransform>();
            _uiGameCanvas = uiGameCanvas;
            // Moves the display to sibling index 2 under its parent, which sets its draw order
            // among those siblings.
            _canvas.SetSiblingIndex(2);
        }

        /// <summary>
        /// The point is shifted by half the screen size, converted into the parent's local space,
        /// then scaled by Screen.height over the world height the interface camera sees. For
        /// example, 1080 pixels over 10 world units multiplies by 108.
        /// </summary>
        public Vector2 ScreenToCanvas(Vector2 position, RectTransform parent)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent,
                position + new Vector2(Screen.width * 0.5f, Screen.height * 0.5f),
                _interfaceCamera.GetView().GetUnityView(), out var localPos);

            var worldHeight = Vector2.Distance(_interfaceCamera.GetView().GetUnityView().ScreenToWorldPoint(Vector2.zero),
                _interfaceCamera.GetView().GetUnityView().ScreenToWorldPoint(new Vector2(0, Screen.height)));

            localPos *= Screen.height / worldHeight;

            return localPos;
        }

        public Vector2 ScreenToCanvas(Vector2 position)
        {
            return ScreenToCanvas(position, _canvas);
        }

        public bool IsTarget(Vector2 point)
        {
            var eventDataCurrentPosition = new PointerEventData(EventSystem.current) { position = point };
            var results = new List<RaycastResult>();

            _uiGameCanvas.GetGraphicRaycaster().Raycast(eventDataCurrentPosition, results);

            // Only the first raycast hit counts, so any UI element above the display makes this
            // false; no hits also gives false.
            if (results.Count > 0) return results[0].gameObject == gameObject;

            return false;
        }
    }
}
