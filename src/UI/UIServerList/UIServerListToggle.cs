/*
 * Greys out and disables a dropdown toggle whose label text starts with "[", so such rows can be
 * seen but not picked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.UIServerList
{
	public class UIServerListToggle : MonoBehaviour
	{
		/// <summary>
		/// If there is no Toggle or no Text child, nothing happens.
		/// </summary>
		public void Start()
		{
			var toggle = GetComponent<Toggle>();
			if (toggle != null)
			{
				var toggleText = toggle.GetComponentInChildren<Text>();
				if (toggleText != null)
				{
					if (toggleText.text.StartsWith("["))
					{
						toggleText.color = Color.gray;
						toggle.interactable = false;
					}
				}
			}
		}
	}
}
