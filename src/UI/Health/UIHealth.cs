/*
 * Keeps a pooled health bar on screen over an entity. The bar also holds a stamina bar and skull
 * badges. In each LateUpdate it projects the target's world point through the main camera into
 * game-canvas coordinates. It then sets the canvas group alpha from day or night and a multiplier
 * that callers set. The nested Pool passes the entity in on spawn and clears it on despawn, so the
 * bar only follows while spawned. Callers drive the fill, stamina, friend sprite and badges
 * through the public setters.
 */
using Zenject;
using UnityEngine;
using Game.UI.GameCanvas;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Game.Managers.DayTimeManager;

namespace Game.UI.Health
{
	public class UIHealth : MonoBehaviour
	{
		[SerializeField] private UnityEngine.UI.Image _fill;
		[SerializeField] private UnityEngine.UI.Image _staminaFill;
		[SerializeField] private GameObject _staminaContainer;
		[SerializeField] private Sprite EnemyFill;
		[SerializeField] private Sprite FriendFill = null;

		[SerializeField] private UnityEngine.UI.Image SkullBadge = null;
		[SerializeField] private GameObject[] SkullExpBadge = null;

		private RectTransform _canvas;
		private CanvasGroup _canvasGroup;
		private DayTimeManager _dayTimeManager;
		private MainCamera _mainCamera;
		private RectTransform _rectTransform;
		private IEntity _target;
		[FormerlySerializedAs("StaminaNormal")] public Color StaminaNormalColor;
		[FormerlySerializedAs("StaminaLow")] public Color StaminaLowColor;
		private float _alpha = 1f;

		private void LateUpdate()
		{
			if (_target != null) {
				// Entities that implement IHealthPositionProvider choose their own anchor.
				// Otherwise the bar sits half a unit below the transform.
				var targetWorldPosition = (_target as IHealthPositionProvider)?.GetHealthPosition() ?? _target.GetTransform().position - Vector3.up * 0.5f;
				
				var viewportPosition = (Vector2) _mainCamera.GetView().WorldToViewportPoint(targetWorldPosition);
				// Maps viewport 0..1 onto -size/2..+size/2 of the game canvas. For example, on a
				// 1920x1080 canvas, viewport (0.75, 0.5) becomes (480, 0).
				var targetUiPosition = new Vector2(
					(viewportPosition.x * _canvas.sizeDelta.x) - (_canvas.sizeDelta.x * 0.5f),
					(viewportPosition.y * _canvas.sizeDelta.y) - (_canvas.sizeDelta.y * 0.5f));
				_rectTransform.anchoredPosition = targetUiPosition;
				
				// Night gives 0.2 and day gives 0.7, scaled by _alpha. So SetAlpha(0.5) at night
				// yields 0.1.
				_canvasGroup.alpha = (_dayTimeManager.IsNight() ? 0.2f : 0.7f) * _alpha;
			}
		}

		[Inject]
		public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas,
			DayTimeManager dayTimeManager)
		{
			_dayTimeManager = dayTimeManager;
			_canvas = gameCanvas.GetComponent<RectTransform>();
			_mainCamera = mainCamera;
			_rectTransform = GetComponent<RectTransform>();
			_canvasGroup = GetComponent<CanvasGroup>();
			// Starts with every experience badge hidden. SkullExpBadge must be assigned, since the
			// loop reads its Length.
			SetSkullExpBadge(0);
		}

		public void SetSkullBadge(bool flag)
		{
			SkullBadge.gameObject.SetActive(flag);
		}

		/// <summary>
		/// Turns on the first number badges and turns off the rest. With four badges, 2 lights
		/// indices 0 and 1. Zero or less hides all of them, and any value above the length shows
		/// all.
		/// </summary>
		public void SetSkullExpBadge(int number)
		{
			for (int i = 0; i < SkullExpBadge.Length; i ++)
			{
				SkullExpBadge[i].SetActive(i < number);
			}
		}

		public void SetProgress(float f)
		{
			_fill.fillAmount = f;
		}

		public void ToggleStamina(bool flag)
		{
			_staminaContainer.gameObject.SetActive(flag);
		}

		public void SetStaminaValue(float value)
		{
			_staminaFill.fillAmount = value;
			// Below 0.2 the low color is used, so 0.19 is low while 0.2 is normal.
			_staminaFill.color = value < 0.2f ? StaminaLowColor : StaminaNormalColor;
		}

		public void SetFriend(bool entityIsFriend)
		{
			_fill.sprite = entityIsFriend ? FriendFill : EnemyFill;
		}

		public void SetAlpha(float alpha)
		{
			_alpha = alpha;
		}

		private void OnDespawned()
		{
			// Clearing the target stops LateUpdate from moving a pooled bar.
			_target = null;
		}

		public class Pool : MonoMemoryPool<IEntity, UIHealth>
		{
			protected override void Reinitialize(IEntity p1, UIHealth item)
			{
				base.Reinitialize(p1, item);
				item.Reinitialize(p1);
			}
            
			protected override void OnDespawned(UIHealth item)
			{
				base.OnDespawned(item);
				item.OnDespawned();
			}
		}

		/// <summary>
		/// Runs on every spawn. It binds the new target and hides both kinds of badge, while the
		/// sprite, stamina and _alpha keep whatever the previous user set.
		/// </summary>
		private void Reinitialize(IEntity p1)
		{
			_target = p1;
            
			SkullBadge.gameObject.SetActive(false);
			SetSkullExpBadge(0);
		}
	}
}
