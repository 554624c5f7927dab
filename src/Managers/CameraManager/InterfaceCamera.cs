/*
 * Holds the interface CameraView for callers to fetch. Its Initialize and screen-size handler are
 * empty, so resize notifications have no effect here.
 */
using Zenject;

namespace Game.Managers.CameraManager
{
    public class InterfaceCamera : IInitializable
    {
        private readonly CameraView _cameraView;

        public InterfaceCamera(CameraView cameraView)
        {
            _cameraView = cameraView;
        }

        public void Initialize()
        {
        }

        public CameraView GetView()
        {
            return _cameraView;
        }

        internal void OnScreenSizeChanged()
        {
        }
    }
}
