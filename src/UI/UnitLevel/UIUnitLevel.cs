/*
 * Shows a text label that follows an entity on screen. Zenject creates it through the factory with
 * the target entity. Every LateUpdate it projects the entity's name position through the main
 * camera into canvas coordinates. Callers set its text and colour.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.UI.GameCanvas;
using Game.UI.Name;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.UnitLevel
{
	public class UIUnitLevel : MonoBehaviour
	{
		/// <summary>
		/// The IEntity argument passed to Create reaches Construct as the target.
		/// </summary>
		public class Factory : PlaceholderFactory<IEntity, UIUnitLevel> {}

		private RectTransform _canvas;

		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		private IEntity _target;
		
		[SerializeField] private TextMeshProUGUI _text;
		
		[Inject]
		public void Construct(IEntity target, MainCamera mainCamera, UIGameCanvas gameCanvas)
		{
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_mainCamera = mainCamera;
			_target = target;
			_rectTransform = GetComponent<RectTransform>();
		}
	
		/// <summary>
		/// Runs after movement so the label matches the entity's position from this frame.
		/// </summary>
		private void LateUpdate()
		{
			if (_target != null)
			{
				var namePositionProvider = _target as INamePositionProvider;
				// Entities without a name position use a point half a unit above their transform.
				Vector3 position = namePositionProvider?.GetNamePosition() ?? _target.GetTransform().position + Vector3.up * 0.5f;
				var viewportPosition = (Vector2)_mainCamera.GetView().WorldToViewportPoint(position);
				// Turns viewport 0..1 into an offset from the canvas centre. Viewport 0.5 maps to
				// 0 on each axis.
				var newPos = new Vector2(viewportPosition.x*_canvas.sizeDelta.x - _canvas.sizeDelta.x*0.5f, viewportPosition.y*_canvas.sizeDelta.y - _canvas.sizeDelta.y*0.5f);
				_rectTransform.anchoredPosition = newPos;
			}
		}

		public void SetName(string nickname)
		{
			_text.text = nickname;
		}

		public void SetColor(Color currentColor)
		{
			_text.color = currentColor;
		}
	}
}
