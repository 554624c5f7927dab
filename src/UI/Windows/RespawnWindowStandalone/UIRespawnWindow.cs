/*
 * Runs a respawn window that blocks on a finish button and shows a row of clickable banners filled
 * from the featured list in the custom server settings. Construct stores the signal bus and
 * settings manager, registers the window with the window manager and hides it, so Construct must
 * run before Show. Each Show clears the finished flag, disables the button and refills the
 * banners. Other code enables the button through ToggleButton and may relabel it through
 * SetButtonText. A click marks the window finished, fires RespawnButtonWasPressed and hides the
 * window, and IsFinished reports that flag.
 */
using Game.Managers.CustomServerSettingsManager;
using Game.Managers.GameManager.States;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.RespawnWindowStandalone {
    /// <summary>
    /// Implementation of the respawn window.
    /// </summary>
    public class UIRespawnWindow : MonoBehaviour, IWindow {
        public TextMeshProUGUI ButtonText;
        public Button FinishButton;
        public UIRespawnYoutubeBanner[] YoutubeBanners;
        private CustomServerSettingsManager _customServerSettingsManager;
        private bool _isFinished;
        private SignalBus _signalBus;

        public void Show(params object[] args) {
            gameObject.SetActive(true);

            _isFinished = false;

            // The button stays disabled after each Show until ToggleButton(true) is called.
            FinishButton.interactable = false;
            // Removing the handler before adding it keeps exactly one listener when Show runs
            // again.
            FinishButton.onClick.RemoveListener(OnFinishButtonClick);
            FinishButton.onClick.AddListener(OnFinishButtonClick);

            ShowBanners();
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public bool IsShowing() {
            return gameObject.activeSelf;
        }

        private void ShowBanners() {
            // Every banner is hidden first, so a banner that showed a youtuber last time stays
            // hidden if there is now no entry for it.
            foreach (var banner in YoutubeBanners) {
                banner.gameObject.SetActive(false);
            }

            FeaturedYoutuber[] featuredYoutubers = _customServerSettingsManager.GetFeaturedYoutubers(YoutubeBanners.Length);
            for (int bannerIndex = 0; bannerIndex < YoutubeBanners.Length; ++bannerIndex) {
                // Indexes past the returned array leave their banner hidden. For example, with 3
                // banners and 2 youtubers, banners 0 and 1 load and banner 2 stays off.
                if (bannerIndex < featuredYoutubers.Length) {
                    YoutubeBanners[bannerIndex].gameObject.SetActive(true);
                    YoutubeBanners[bannerIndex].LoadImage(featuredYoutubers[bannerIndex].ThumbnailUrl, featuredYoutubers[bannerIndex].Url);
                }
            }
        }

        private void OnFinishButtonClick() {
            // The flag is cleared again only in Show.
            _isFinished = true;
            _signalBus.Fire(new RespawnButtonWasPressed());

            Hide();
        }

        /// <summary>
        /// Inject constructor.
        /// </summary>
        /// <param name="windowManager">Injected window manager.</param>
        /// <param name="customServerSettingsManager">Injected custom server settings manager.</param>
        /// <param name="signalBus">Injected main signal bus.</param>
        [Inject]
        public void Construct(WindowManager windowManager, CustomServerSettingsManager customServerSettingsManager, SignalBus signalBus) {
            _signalBus = signalBus;
            _customServerSettingsManager = customServerSettingsManager;

            windowManager.RegisterWindow(this);

            // Hiding right after registration makes the window start inactive.
            Hide();
        }

        public void SetButtonText(string text) {
            ButtonText.text = text;
        }

        public bool IsFinished() {
            return _isFinished;
        }

        public void ToggleButton(bool flag) {
            FinishButton.interactable = flag;
        }
    }
}
