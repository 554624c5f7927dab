/*
 * Polls the screen size every tick and notifies both cameras when it differs from the stored size.
 * The stored size starts at zero, so the first tick with a real screen always notifies. Initialize
 * does nothing.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class CameraManager : IInitializable, ITickable
    {
        private readonly InterfaceCamera _hudCamera;
        private readonly MainCamera _mainCamera;
        private int _screenHeight;
        private int _screenWidth;

        public CameraManager(InterfaceCamera hudCamera, MainCamera mainCamera)
        {
            _hudCamera = hudCamera;
            _mainCamera = mainCamera;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
            if (_screenWidth != Screen.width || _screenHeight != Screen.height)
            {
                _hudCamera.OnScreenSizeChanged();
                _mainCamera.OnScreenSizeChanged();
                // The size is stored only after both cameras are notified, so each change triggers
                // one notification.
                _screenWidth = Screen.width;
                _screenHeight = Screen.height;
            }
        }
    }
}
