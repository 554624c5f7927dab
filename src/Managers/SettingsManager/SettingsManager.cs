/*
 * Keeps the player's options in memory, writes each change to PlayerPrefs as it happens, and
 * applies the screen and quality options to Unity. Each saved change also fires
 * SettingsUpdatedSignal. Zenject calls Initialize after construction, and Initialize loads the
 * stored values. Booleans are stored as 1 or 0 and read back as true when greater than zero.
 * Quality, fullscreen and resolution are loaded through their setters so they take effect in the
 * engine. The camera and chat flags are written straight to their fields.
 */
using Zenject;
using UnityEngine;

namespace Game.Managers.SettingsManager
{
    public class SettingsManager : IInitializable
    {
        private readonly SignalBus _signalBus;
        private bool _cameraMovement = true;
        private bool _cameraShake = true;
        private bool _chat = true;
        private bool _fullscreen = true;
        private int _qualityLevel = 1;
        private int _resolution = 1;

        public SettingsManager(SignalBus signalBus)
        {
            _signalBus = signalBus;
            // Set once at construction so the device screen does not dim or lock while the game
            // runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public bool CameraShake
        {
            get => _cameraShake;
            set
            {
                PlayerPrefs.SetInt("_cameraShake", value ? 1 : 0);
                _cameraShake = value;
                SettingsUpdated();
            }
        }

        public bool CameraMovement
        {
            get => _cameraMovement;
            set
            {
                PlayerPrefs.SetInt("_cameraMovement", value ? 1 : 0);
                _cameraMovement = value;
                SettingsUpdated();
            }
        }

        public int QualityLevel
        {
            get => _qualityLevel;
            set
            {
                _qualityLevel = value;
                PlayerPrefs.SetInt("_qualityLevel", value);
                
                SettingsUpdated();
                // The second argument lets Unity apply expensive changes, such as anti-aliasing,
                // right away.
                QualitySettings.SetQualityLevel(value, true);
            }
        }

        public bool Chat
        {
            get => _chat;
            set
            {
                _chat = value;
                PlayerPrefs.SetInt("_chat", value ? 1 : 0);
                SettingsUpdated();
            }
        }

        public bool Fullscreen
        {
            get => _fullscreen;
            set
            {
                _fullscreen = value;
                PlayerPrefs.SetInt("_fullscreen", value ? 1 : 0);
                Screen.fullScreen = value;
                SettingsUpdated();
            }
        }

        public int Resolution
        {
            get => _resolution;
            set
            {
                _resolution = value;
                // Clamps to the last available entry, so with 5 resolutions a value of 9 becomes
                // 4.
                if (_resolution >= Screen.resolutions.Length) _resolution = Screen.resolutions.Length - 1;

                // With no resolutions the clamp gives -1. A negative value stays in the field, but
                // nothing is applied, saved or signalled.
                if (_resolution > -1)
                {
                    var resolution = Screen.resolutions[_resolution];
                    // Uses the current fullscreen flag, which is why LoadSettings restores
                    // Fullscreen before Resolution.
                    Screen.SetResolution(resolution.width, resolution.height, _fullscreen);
                    PlayerPrefs.SetInt("_resolution", _resolution);
                    SettingsUpdated();
                }
            }
        }

        public void Initialize()
        {
            LoadSettings();
        }

        private void LoadSettings()
        {
            _cameraMovement = PlayerPrefs.GetInt("_cameraMovement", 1) > 0;
            _cameraShake = PlayerPrefs.GetInt("_cameraShake", 1) > 0;
            QualityLevel = PlayerPrefs.GetInt("_qualityLevel", 1);
            _chat = PlayerPrefs.GetInt("_chat", 1) > 0;
            Fullscreen = PlayerPrefs.GetInt("_fullscreen", 1) > 0;
            Resolution = PlayerPrefs.GetInt("_resolution", Screen.resolutions.Length - 1);
        }

        private void SettingsUpdated()
        {
            // Writes to disk at once so a change survives an abrupt exit, then tells listeners.
            PlayerPrefs.Save();
            _signalBus.Fire<SettingsUpdatedSignal>();
        }
    }
}
