/*
 * Shows a featured video card whose link and thumbnail come from the custom server settings.
 * Injection makes the card invisible and unclickable through its CanvasGroup. Each time the object
 * is enabled after injection, GetData downloads the thumbnail, and only on success does it size
 * the image and make the card visible and clickable. A click opens the stored link and fires two
 * analytics signals.
 */
using System.Collections;
using System.Text.RegularExpressions;
using Game.Managers.AsyncManager;
using Game.Managers.CustomServerSettingsManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.FeaturedYoutuberWindow
{
    public class UIFeaturedYoutuberWindow : MonoBehaviour, IWindow
    {
        private string _link;
        [SerializeField]
        private RawImage _image;
        [SerializeField]
        private CanvasGroup _canvasGroup;
        private CustomServerSettingsManager _customServerSettingsManager;
        private SignalBus _signalBus;

        public void OnClick()
        {
            Application.OpenURL(_link);

            // Matches a YouTube watch link and captures the video id in group 1. Further query
            // parameters after the id are allowed.
            const string pattern = "^https://www.youtube.com/watch\\?v=([0-9a-zA-Z_\\-]+)(\\&.*?)?$";
            var match = Regex.Match(_link, pattern);
            if (match.Success)
            {
                // When an id is found, the menu-click event names it in both Action and the
                // subtarget parameter.
                _signalBus.Fire(new SimpleAnalyticsSignal
                {
                    Category = "menu_click",
                    Action = "youtube:" + match.Groups[1].Value,
                    EventName = "menu_click",
                    Parameters = new()
                    {
                        {"target", "youtube"},
                        {"subtarget", match.Groups[1].Value},
                    }
                });
            }
            else
            {
                _signalBus.Fire(new SimpleAnalyticsSignal
                {
                    Category = "menu_click",
                    Action = "youtube",
                    EventName = "menu_click",
                    Parameters = new()
                    {
                        {"target", "youtube"},
                    }
                });
            }

            // Sent on every click, whether or not the link matched, and carries the full link.
            _signalBus.Fire(new PostServerAnalyticsSignal
            {
                EventName = "click_youtube",
                Parameters = new()
                {
                    {"source", "featured"},
                    {"video", _link},
                }
            });
        }

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        private void OnEnable()
        {
            // Skips the fetch while the settings manager has not yet been injected.
            if (_customServerSettingsManager != null)
            {
                StartCoroutine(GetData());
            }
        }

        [Inject]
        public void Construct(CustomServerSettingsManager customServerSettingsManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _customServerSettingsManager = customServerSettingsManager;
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;
        }

        /// <summary>
        /// Resizes the image to fill the parent's height while keeping the texture's aspect ratio,
        /// and returns the new sizeDelta. padding is the fraction taken off the height, so 0.1
        /// leaves 90 percent. Example: a 1280x720 texture in a parent 200 high with no padding gets
        /// h = 200 and w ≈ 355.6. With no texture, both sizes are set to zero.
        /// </summary>
        public static Vector2 SizeToParent(RawImage image, float padding = 0)
        {
            var w = 0f;
            var h = 0f;
            var parent = image.GetComponentInParent<RectTransform>();
            var rectTransform = image.GetComponent<RectTransform>();
            var result = rectTransform.sizeDelta;
            if (image.texture != null)
            {
                if (!parent) return result;
                padding = 1 - padding;
                var ratio = (float)image.texture.width / (float)image.texture.height;
                var bounds = new Rect(0, 0, parent.rect.width, parent.rect.height);

                // At a z rotation of 90 or 270 degrees the image lies sideways, so the parent's
                // width and height swap roles.
                if (Mathf.RoundToInt(rectTransform.eulerAngles.z) % 180 == 90)
                    bounds.size = new Vector2(bounds.height, bounds.width);

                h = bounds.height * padding;
                w = h * ratio;
            }

            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
            return rectTransform.sizeDelta;
        }

        private IEnumerator GetData()
        {
            var data = _customServerSettingsManager.GetFeaturedYoutuber();
            _link = data.Url;
            using (var textureRequest = UnityWebRequestTexture.GetTexture(data.ThumbnailUrl))
            {
                yield return textureRequest.SendWebRequest();
                // On an HTTP or network error the card stays invisible and unclickable.
                if (!(textureRequest.isHttpError || textureRequest.isNetworkError))
                {
                    var texture = DownloadHandlerTexture.GetContent(textureRequest);
                    _image.texture = texture;
                    SizeToParent(_image);
                    _canvasGroup.alpha = 1;
                    _canvasGroup.blocksRaycasts = true;
                    _canvasGroup.interactable = true;
                }
            }
        }
    }
}
