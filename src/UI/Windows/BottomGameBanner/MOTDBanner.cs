/*
 * Shows a text banner with an optional link, taken from custom server settings each time it is
 * enabled. If there is no banner data, it deactivates itself. A click opens the link and fires a
 * generic analytics event and a server analytics event, but only when a link is set.
 */
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.CustomServerSettingsManager;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.BottomGameBanner
{
	public class MOTDBanner : MonoBehaviour, IWindow
	{
		private string _link;
		[SerializeField] private TextMeshProUGUI _text;
		private CustomServerSettingsManager _customServerSettingsManager;
		private SignalBus _signalBus;

		/// <summary>
		/// With a null or empty link, a click does nothing.
		/// </summary>
		public void OnClick()
		{
			if (!string.IsNullOrEmpty(_link))
			{
				Application.OpenURL(_link);
				_signalBus.Fire(new SimpleAnalyticsSignal
					{
						Category = "menu_click",
						Action = "text_banner",
						EventName = "menu_click",
						Parameters = new Dictionary<string, string>
						{
							{"target", "text_banner"}
						}
					}
				);
				_signalBus.Fire(new PostServerAnalyticsSignal
					{
						EventName = "click_textbanner",
						Parameters = new Dictionary<string, string>
						{
							{"target", _link},
						}
					}
				);
			}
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
		/// Skips the first enable before injection. Later enables reload the text from settings.
		/// </summary>
		private void OnEnable()
		{
			if (_customServerSettingsManager != null)
			{
				GetData();
			}
		}

		[Inject]
		public void Construct(CustomServerSettingsManager customServerSettingsManager, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_customServerSettingsManager = customServerSettingsManager;
		}

		/// <summary>
		/// Runs synchronously, unlike the image banner, because no download is needed.
		/// </summary>
		private void GetData()
		{
			var data = _customServerSettingsManager.GetTextBanner();

			if (data == null)
			{
				gameObject.SetActive(false);
				return;
			}

			_link = data.Url;
			_text.text = data.Text;
		}
	}
}
