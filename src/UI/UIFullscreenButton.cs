/*
 * Fullscreen toggle button that Zenject receives a settings manager for. Initialize hides the
 * button's object. Update watches the screen size and calls UpdateButtonState whenever width or
 * height differs from the last recorded values.
 */
using Game.Managers.SettingsManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI
{
    public class UIFullscreenButton : MonoBehaviour, IInitializable
    {
        [SerializeField] private Sprite _fullscreenSprite;

        [SerializeField] private Sprite _noFullscreenSprite;

        [SerializeField] private Image _imageButton;

        /// <summary>
        /// Last seen screen size. Both start at 0, so the first Update while active always counts
        /// as a change.
        /// </summary>
        private int _latestWidth;
        private int _latestHeight;

        private SettingsManager _settingsManager;

        public void Initialize()
        {
            // Deactivating the object also stops Unity from calling Update until it is re-enabled.
            gameObject.SetActive(false);
        }

        [Inject]
        public void Construct(SettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
        }

        private void Update()
        {
            if (_latestWidth != Screen.width || _latestHeight != Screen.height)
            {
                UpdateButtonState();
                // Records the size after the update call, so one change triggers exactly one call.
                _latestWidth = Screen.width;
                _latestHeight = Screen.height;
            }
        }

        public void UpdateButtonState()
        {
        }

        public void OnClick()
        {
            Input.GetKeyDown(KeyCode.Space);
        }
    }
}
