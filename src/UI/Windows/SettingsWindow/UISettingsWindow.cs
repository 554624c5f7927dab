using System.Linq;
using Game.Managers.AudioManager;
using Game.Managers.CameraManager;
using Game.Managers.SettingsManager;
using Game.Systems.AudioSettings;
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using AudioSettings = Game.Systems.AudioSettings.AudioSettings;

namespace Game.UI.Windows.SettingsWindow {
    /// <summary>
    /// Implementation of the common settings window with basic options.
    /// </summary>
    public class UISettingsWindow : MonoBehaviour {
        /// <summary>
        /// Main signal bus.
        /// </summary>
        private SignalBus _signalBus;

        /// <summary>
        /// Single reference to audio settings system.
        /// </summary>
        private AudioSettings _audioSettings;

        /// <summary>
        /// Single reference to localization system.
        /// </summary>
        private LocalizationSystem _localizationSystem;

        /// <summary>
        /// Main settings manager controlling client settings.
        /// </summary>
        private SettingsManager _settingsManager;

        /// <summary>
        /// The camera movement toggle.
        /// </summary>
        public Toggle CameraMovementToggle;

        /// <summary>
        /// The camera shake toggle.
        /// </summary>
        public Toggle CameraShakeToggle;

        /// <summary>
        /// The chat toggle.
        /// </summary>
        public Toggle ChatToggle;

        /// <summary>
        /// The fullscreen toggle.
        /// </summary>
        public Toggle FullscreenToggle;

        /// <summary>
        /// The quality level dropdown.
        /// </summary>
        public TMP_Dropdown QualityLevel;

        /// <summary>
        /// The resolutions dropdown.
        /// </summary>
        public TMP_Dropdown Resolutions;

        /// <summary>
        /// The resolutions item container.
        /// </summary>
        public GameObject ResolutionsItem;

        /// <summary>
        /// The test clip.
        /// </summary>
        public AudioClip TestClip;

        /// <summary>
        /// The sound volume slider.
        /// </summary>
        public Slider VolumeSlider;

        /// <summary>
        /// Inject constructor.
        /// </summary>
        /// <param name="signalBus">Injected main signal bus.</param>
        /// <param name="settingsManager">Injected settings manager.</param>
        /// <param name="localizationSystem">Injected localization system.</param>
        /// <param name="audioSettings">Injected audio settings system.</param>
        /// <param name="audioManager">Injected audio manager.</param>
        /// <param name="mainCamera">Injected main camera manager.</param>
        [Inject]
        public void Construct(SignalBus signalBus, SettingsManager settingsManager, LocalizationSystem localizationSystem, AudioSettings audioSettings, AudioManager audioManager, MainCamera mainCamera) {
            /// Save params.
            _signalBus = signalBus;
            // Fields are assigned before listeners and OnSettingsUpdated use them.
            _audioSettings = audioSettings;
            _localizationSystem = localizationSystem;
            _settingsManager = settingsManager;

            /// Add listeners for the toggles.
            CameraShakeToggle.onValueChanged.AddListener((x) => { _settingsManager.CameraShake = x; });
            CameraMovementToggle.onValueChanged.AddListener((x) => { _settingsManager.CameraMovement = x; });
            ChatToggle.onValueChanged.AddListener((x) => { _settingsManager.Chat = x; });
            FullscreenToggle.onValueChanged.AddListener((x) => { _settingsManager.Fullscreen = x; });

            /// Setup volume slider.
            VolumeSlider.minValue = 0.0f;
            VolumeSlider.maxValue = 1.0f;
            // Listener is added at runtime, so the slider prefab needs no extra component; a
            // missing TestClip simply skips the sound.
            VolumeSlider.gameObject.AddComponent<VolumeSliderListener>().OnPointerUpEvent += () => {
                if (TestClip != null) {
                    // Played at the camera's position so the test sound is heard at the volume
                    // just set.
                    audioManager.Play(TestClip, AudioManager.EPlayMode.Single, -1.0f, mainCamera.GetView().transform.position);
                }
            };
            // Volume is applied live while dragging; the range 0 to 1 is set above.
            VolumeSlider.onValueChanged.AddListener((x) => { _audioSettings.SetSoundVolume(x); });

            /// Init resolutions dropdown.
            Resolutions.ClearOptions();
            // Option indices follow Screen.resolutions order, so the stored Resolution index only
            // stays meaningful while that list is unchanged.
            Resolutions.AddOptions(Screen.resolutions.Select(x => new TMP_Dropdown.OptionData(x.ToString())).ToList());
            Resolutions.onValueChanged.AddListener((x) => { _settingsManager.Resolution = x; });

            /// Init quality level dropdown.
            QualityLevel.ClearOptions();
            // Order matters: index 0 is low, 1 normal, 2 high, matching the QualityLevel value
            // stored in the settings manager.
            QualityLevel.AddOptions(new System.Collections.Generic.List<TMP_Dropdown.OptionData>() {
                new TMP_Dropdown.OptionData(_localizationSystem._("ui.quality.low")),
                new TMP_Dropdown.OptionData(_localizationSystem._("ui.quality.normal")),
                new TMP_Dropdown.OptionData(_localizationSystem._("ui.quality.high"))
            });
            QualityLevel.onValueChanged.AddListener((x) => { _settingsManager.QualityLevel = x; });

            /// Update settings.
            OnSettingsUpdated();

            /// Subscribe to events.
            _signalBus.Subscribe<SettingsUpdatedSignal>(OnSettingsUpdated);

            /// Hide fullscreen toggle because we are not using fullscreen.
            FullscreenToggle.gameObject.SetActive(false);

            /// Resolution. For now it's disabled as we don't use it.
            ResolutionsItem.SetActive(false);
        }

        /// <summary>
        /// On received new client settings update.
        /// </summary>
        private void OnSettingsUpdated() {
            // Setting isOn and value fires the onValueChanged listeners, writing the same values
            // back to the settings manager.
            CameraShakeToggle.isOn = _settingsManager.CameraShake;
            CameraMovementToggle.isOn = _settingsManager.CameraMovement;
            ChatToggle.isOn = _settingsManager.Chat;
            FullscreenToggle.isOn = _settingsManager.Fullscreen;

            // Must run after minValue and maxValue are set, or the value would be clamped to the
            // old range.
            VolumeSlider.value = _audioSettings.GetSoundVolume();

            QualityLevel.value = _settingsManager.QualityLevel;
            Resolutions.value = _settingsManager.Resolution;
        }

        /// <summary>
        /// Unity OnDestroy() method.
        /// </summary>
        private void OnDestroy() {
            /// Unsubscribe from events.
            _signalBus.Unsubscribe<SettingsUpdatedSignal>(OnSettingsUpdated);
        }
    }
}
