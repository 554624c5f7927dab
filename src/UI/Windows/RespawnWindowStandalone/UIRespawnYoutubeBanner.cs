/*
 * Shows a downloaded thumbnail for a banner and, on press, opens the banner's link and fires
 * analytics signals. Construct caches the RawImage and disables it, so Construct must run before
 * LoadImage or a press. LoadImage stores the link and starts a coroutine that downloads the
 * texture. The image is enabled only after a successful download. A failed request deactivates the
 * whole banner, and presses do nothing while the image is disabled.
 */
using System.Collections;
using System.Text.RegularExpressions;
using Game.Managers.AsyncManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.RespawnWindowStandalone {
    public class UIRespawnYoutubeBanner : MonoBehaviour, IPointerDownHandler {
        private string _link;
        private RawImage _rawImage;
        private Texture2D _downloadedTexture;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus) {
            _signalBus = signalBus;
            _rawImage = GetComponent<RawImage>();
            _rawImage.enabled = false;
        }

        public void OnPointerDown(PointerEventData eventData) {
            // Presses act only after a thumbnail has loaded.
            if (_rawImage.enabled) {
                Application.OpenURL(_link);
                string pattern = @"^https://www.youtube.com/watch\?v=([0-9a-zA-Z_\-]+)(\&.*?)?$";
                Match m = Regex.Match(_link, pattern);
                if (m.Success) {
                    _signalBus.Fire(new SimpleAnalyticsSignal {
                        Category = "menu_click",
                        Action = "youtube:" + m.Groups[1].Value,
                        EventName = "menu_click",
                        Parameters = new System.Collections.Generic.Dictionary<string, string> {
                            { "target", "youtube" },
                            { "subtarget", m.Groups[1].Value }
                        }
                    });
                } else {
                    // Links that do not match are still counted, only without a subtarget.
                    _signalBus.Fire(new SimpleAnalyticsSignal {
                        Category = "menu_click",
                        Action = "youtube",
                        EventName = "menu_click",
                        Parameters = new System.Collections.Generic.Dictionary<string, string> {
                            { "target", "youtube" },
                        }
                    });
                }

                // The server event fires for every press on a loaded banner and carries the full
                // link.
                _signalBus.Fire(new PostServerAnalyticsSignal {
                    EventName = "click_youtube",
                    Parameters = new System.Collections.Generic.Dictionary<string, string> {
                        { "source","respawn" },
                        { "video",_link }
                    }
                });
            }
        }

        public void LoadImage(string imageUrl, string link) {
            _link = link;
            // The old image is hidden until the new download finishes.
            _rawImage.enabled = false;
            StartCoroutine(_LoadImage(imageUrl));
        }

        private IEnumerator _LoadImage(string imageUrl) {
            // The using block disposes the request when the coroutine finishes.
            using (UnityWebRequest textureRequest = UnityWebRequestTexture.GetTexture(imageUrl)) {
                yield return textureRequest.SendWebRequest();
                if (textureRequest.isHttpError == false && textureRequest.isNetworkError == false) {
                    Texture2D image = DownloadHandlerTexture.GetContent(textureRequest);
                    // Textures created at runtime are not freed when replaced, so the previous one
                    // is destroyed before the new one is stored.
                    if (_downloadedTexture != null) {
                        Destroy(_downloadedTexture);
                    }
                    _downloadedTexture = image;
                    _rawImage.texture = image;
                    _rawImage.enabled = true;
                } else {
                    // A failed download hides the banner entirely.
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
