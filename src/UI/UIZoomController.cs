/*
 * Links the camera's stepwise zoom to a plus button, a minus button and the input manager's zoom
 * buttons, and all of them go through the same two handlers. Construct wires the button listeners
 * and sets which buttons can be clicked. Each Update polls the input manager and calls the
 * handlers, and OnDestroy removes the listeners. After every zoom step, both buttons are enabled
 * or disabled again from the camera's CanZoomIn and CanZoomOut.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI
{
    using Managers.InputManager;

    public class UIZoomController : MonoBehaviour
    {
        /// <summary>
        /// Kept so the input manager can be resolved later, in Update, rather than at injection.
        /// </summary>
        private DiContainer _diContainer;
        private IInputManager _inputManager;

        private MainCamera _mainCamera;

        public Button MinusButton;
        public Button PlusButton;

        [Inject]
        public void Construct(MainCamera mainCamera, DiContainer diContainer)
        {
            _diContainer = diContainer;
            _mainCamera = mainCamera;

            PlusButton.onClick.AddListener(OnPlusButtonClick);
            MinusButton.onClick.AddListener(OnMinusButtonClick);

            // enable/disable buttons
            PlusButton.interactable = _mainCamera.CanZoomIn();
            MinusButton.interactable = _mainCamera.CanZoomOut();
        }

        private void OnDestroy()
        {
            PlusButton.onClick.RemoveListener(OnPlusButtonClick);
            MinusButton.onClick.RemoveListener(OnMinusButtonClick);
        }

        public bool IsZoomOutButtonPressed()
        {
            return _inputManager.IsZoomOutButtonPressed();
        }

        public bool IsZoomInButtonPressed()
        {
            return _inputManager.IsZoomInButtonPressed();
        }

        private void Update()
        {
            // Resolved on the first Update, so IInputManager only has to be bound by then, not
            // when Construct runs.
            if(_inputManager == null) _inputManager = _diContainer.Resolve<IInputManager>();
            if (IsZoomInButtonPressed())
            {
                OnPlusButtonClick();
            }

            if (IsZoomOutButtonPressed())
            {
                OnMinusButtonClick();
            }
        }

        private void OnMinusButtonClick()
        {
            _mainCamera.StepZoomOut();
            PlusButton.interactable = _mainCamera.CanZoomIn();
            MinusButton.interactable = _mainCamera.CanZoomOut();
        }

        private void OnPlusButtonClick()
        {
            _mainCamera.StepZoomIn();
            PlusButton.interactable = _mainCamera.CanZoomIn();
            MinusButton.interactable = _mainCamera.CanZoomOut();
        }
    }
}
