/*
 * Shows a clickable image banner whose link and thumbnail come from custom server settings. It
 * stays invisible and non-clickable until the thumbnail downloads. Each enable fetches the banner
 * data again and hides the object if there is none. A click opens the link and fires two analytics
 * signals.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.CustomServerSettingsManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;
using static UnityEngine.Networking.UnityWebRequest;

namespace Game.UI.Windows.BottomGameBanner
{
	public class BottomGameBanner : MonoBehaviour, IWindow
	{
		private string _link;
		[SerializeField] private RawImage _image;
		/// <summary>
		/// Kept so the previous download can be destroyed when a new one replaces it.
		/// </summary>
		private Texture2D _downloadedTexture;
		[SerializeField] private CanvasGroup _canvasGroup;
		private CustomServerSettingsManager _customServerSettingsManager;
		private SignalBus _signalBus;

		/// <summary>
		/// Fires one generic menu-click event and one server event that carries the opened link.
		/// </summary>
		public void OnClick()
		{
			Application.OpenURL(_link);
			_signalBus.Fire(new SimpleAnalyticsSignal
				{
					Category = "menu_click",
					Action = "bottom_banner",
					EventName = "menu_click",
					Parameters = new Dictionary<string, string>
					{
						{"target", "bottom_banner"}
					}
				}
			);
			_signalBus.Fire(new PostServerAnalyticsSignal
				{
					EventName = "click_bottom_banner",
					Parameters = new Dictionary<string, string>
					{
						{"target", _link},
					}
				}
			);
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

		/// <summary>
		/// The null check skips the first enable before injection, when the settings manager is not
		/// set yet.
		/// </summary>
		private void OnEnable()
		{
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
			// The banner cannot be seen or clicked until a thumbnail has loaded.
			_canvasGroup.alpha = 0;
			_canvasGroup.blocksRaycasts = false;
			_canvasGroup.interactable = false;
		}

		private IEnumerator GetData()
		{
			var data = _customServerSettingsManager.GetGameBanner();

			// With no banner configured, the object deactivates itself. It fetches again only on a
			// later enable.
			if (data == null)
			{
				gameObject.SetActive(false);
				yield break;
			}

			_link = data.Url;

			using (var textureRequest = UnityWebRequestTexture.GetTexture(data.ThumbnailUrl))
			{
				yield return textureRequest.SendWebRequest();
				// On a failed request the banner keeps whatever visibility it had before.
				if (!textureRequest.isHttpError && !textureRequest.isNetworkError)
				{
					var thumbnailImage = DownloadHandlerTexture.GetContent(textureRequest);
					// Textures are not freed automatically, so the old one is destroyed before it
					// is replaced.
					if (_downloadedTexture != null)
					{
						Destroy(_downloadedTexture);
					}
					_downloadedTexture = thumbnailImage;
					_image.texture = thumbnailImage;

					_canvasGroup.alpha = 1;
					_canvasGroup.blocksRaycasts = true;
					_canvasGroup.interactable = true;
				}
			}
		}
	}
}
