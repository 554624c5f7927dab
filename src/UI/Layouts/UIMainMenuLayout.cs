/*
 * Main menu window that registers with WindowManager on injection. When shown, it requests ad
 * banners according to the server-provided settings. Its Animator is switched off during
 * injection.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Managers.CustomServerSettingsManager;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using Zenject;
using Plugins;

namespace Game.UI.Layouts
{
	public class UIMainMenuLayout : MonoBehaviour, IWindow
	{
		private AdInPlay _adManager;
		private Animator _animator;
		private CustomServerSettingsManager _customServerSettingsManager;

		[Inject]
		public void Construct(WindowManager windowManager, AdInPlay adManager,
			CustomServerSettingsManager customServerSettingsManager)
		{
			_customServerSettingsManager = customServerSettingsManager;
			_adManager = adManager;
			_animator = GetComponent<Animator>();
			_animator.enabled = false;
			
			windowManager.RegisterWindow(this);
		}

		public void Show(params object[] args)
		{
			gameObject.SetActive(true);

			// The bottom banner is requested only when it is enabled and no game banner is set.
			// The right banner depends only on its own flag.
			if (_customServerSettingsManager.IsBottomBannerEnabled() &&
			    _customServerSettingsManager.GetGameBanner() == null)
			{
				_adManager.ShowBottomAds();
			}

			if (_customServerSettingsManager.IsRightBannerEnabled())
			{
				_adManager.ShowRightAds();
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		public void HideAnimation()
		{
		}
	}
}
