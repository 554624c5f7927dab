/*
 * Game HUD window. It registers itself with WindowManager on injection and is shown or hidden by
 * toggling its GameObject. Show ignores its arguments.
 */
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Layouts {
	public class UIGameLayout : MonoBehaviour, IWindow
	{
		[Inject]
		public void Construct(WindowManager windowManager)
		{
			windowManager.RegisterWindow(this);
		}

		public void Show(params object[] args)
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// activeSelf reflects this object's own flag, not whether its parents are active.
		/// </summary>
		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}
	}
}
