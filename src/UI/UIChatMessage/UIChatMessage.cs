/*
 * Shows a chat text label over an entity on screen. The label is placed by projecting a world
 * position through the main camera into the game canvas. It is reused through a Zenject memory
 * pool that refills the text on each spawn. A manager outside this class sets the public timeout
 * and moves the label every frame.
 */
using Game.Managers.CameraManager;
using Game.UI.GameCanvas;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.UIChatMessage
{
	public class UIChatMessage : MonoBehaviour
	{
		/// <summary>
		/// Rect of the whole game canvas; its size is used to turn viewport coordinates into canvas
		/// units.
		/// </summary>
		private RectTransform _canvas;

		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		[SerializeField] private TextMeshProUGUI _text;
		/// <summary>
		/// Seconds left before the manager despawns this label; the manager sets it on show and
		/// lowers it each frame.
		/// </summary>
		public float Timeout;

		[Inject]
		public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas)
		{
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_mainCamera = mainCamera;
			_rectTransform = GetComponent<RectTransform>();
		}

		/// <summary>
		/// Viewport coordinates run from 0 to 1, so scaling by the canvas size and subtracting half
		/// of it gives a position relative to the canvas centre. For example, viewport (0.75, 0.5)
		/// on a 1920x1080 canvas gives (1440 - 960, 540 - 540) = (480, 0).
		/// </summary>
		public void SetRelativePosition(Vector3 worldPosition)
		{
			var viewportPosition = (Vector2) _mainCamera.GetView().WorldToViewportPoint(worldPosition);
			var newPos = new Vector2(viewportPosition.x*_canvas.sizeDelta.x - _canvas.sizeDelta.x*0.5f, viewportPosition.y*_canvas.sizeDelta.y - _canvas.sizeDelta.y*0.5f);
			_rectTransform.anchoredPosition = newPos;
		}

		/// <summary>
		/// Puts the message on one line: "a\r\nb" becomes "a\r b" after the first replace and "a b"
		/// after the second.
		/// </summary>
		public void Reinitialize(string message)
		{
			_text.text = message.Replace("\n", " ").Replace("\r", "");
		}

		public class Pool : MonoMemoryPool<string, UIChatMessage>
		{
			/// <summary>
			/// The base call keeps the pool's own spawn handling before the new text is applied.
			/// </summary>
			protected override void Reinitialize(string message, UIChatMessage item)
			{
				base.Reinitialize(message, item);
				item.Reinitialize(message);
			}
		}
	}
}
