/*
 * Shows a localized prompt that tracks an entity on screen. Show stores the target and activates
 * the label. After that, each LateUpdate projects the target's anchor point through the main
 * camera into game-canvas coordinates. SetMessage fills the text from the interact label type.
 * Hide only deactivates the label and keeps the old target.
 */
using Zenject;
using Game.Managers.EntityManager.Entities.Interfaces;
using ServerDefinitions;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using TMPro;
using Game.Managers.EntityManager.Entities;
using Game.Managers.CameraManager;

namespace Game.UI.InteractionLabel
{
	public class InteractLabel : MonoBehaviour
	{
		private MainCamera _mainCamera;
		private RectTransform _canvas;
		private LocalizationSystem _localizationSystem;
		private TextMeshProUGUI _text;
		private RectTransform _rectTransform;
		private IEntity _target;

		[Inject]
		public void Construct(MainCamera mainCamera, Game.UI.GameCanvas.UIGameCanvas gameCanvas, LocalizationSystem localizationSystem)
		{
			_localizationSystem = localizationSystem;
			_mainCamera = mainCamera;
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_text = GetComponentInChildren<TextMeshProUGUI>();
			
			// Hidden right after injection, so the label only appears once Show is called.
			Hide();
		}

		private void Awake()
		{
			// Fetched in Awake. LateUpdate needs it as soon as the object is active.
			_rectTransform = GetComponent<RectTransform>();
		}

		public void Show(IEntity target)
		{
			_target = target;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
        
		private void LateUpdate()
		{
			if (_target != null)
			{
				// Entities that implement IInteractLabelPositionProvider choose the point.
				// Otherwise the label sits half a unit above the transform.
				Vector3 targetWorldPosition = (_target as IInteractLabelPositionProvider)?.GetInteractLabelPosition() ?? (_target.GetTransform().position + Vector3.up * 0.5f);

				var viewportPosition = (Vector2)_mainCamera.GetView().WorldToViewportPoint(targetWorldPosition);
				var targetUiPosition = new Vector2(
					((viewportPosition.x * _canvas.sizeDelta.x) - (_canvas.sizeDelta.x * 0.5f)),
					((viewportPosition.y * _canvas.sizeDelta.y) - (_canvas.sizeDelta.y * 0.5f)));
				_rectTransform.anchoredPosition = targetUiPosition;
			}
		}

		public void SetMessage(InteractLabelType labelType)
		{
			// TransportExit gets an empty text. Every other type uses the key
			// "ui.interactlabelmobile." followed by its lower-case name.
			if (labelType == InteractLabelType.TransportExit)
			{
				_text.text = "";
				return;
			}
			_text.text = _localizationSystem._("ui.interactlabelmobile." + labelType.ToString().ToLower());
		}
	}
}
