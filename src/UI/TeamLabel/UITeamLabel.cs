/*
 * A pooled text tag that tracks a world entity on screen and shows a team label in brackets. The
 * pool sets the target on spawn and clears it on despawn. While a target is set, LateUpdate
 * projects the entity's label anchor, or a point half a unit above its transform, through the main
 * camera into coordinates measured from the canvas centre.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.UI.GameCanvas;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.TeamLabel
{
    public class UITeamLabel : MonoBehaviour
    {
        private RectTransform _canvas;

        private MainCamera _mainCamera;

        private RectTransform _rectTransform;

        private IEntity _target;

        [SerializeField]
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas)
        {

            _canvas = gameCanvas.GetComponent<RectTransform>();
            _mainCamera = mainCamera;
            _rectTransform = GetComponent<RectTransform>();
        }

        private void LateUpdate()
        {
            // Once OnDespawned has cleared the target, the label stops moving and keeps its last
            // position.
            if (_target == null) return;

            var targetPosition = (_target as ITeamLabelPositionProvider)?.GetTeamLabelPosition() ?? _target.GetTransform().position + Vector3.up * 0.5f;
            var viewportPosition = (Vector2)(_mainCamera.GetView().WorldToViewportPoint(targetPosition));
            var canvasPosition = new Vector2(viewportPosition.x * _canvas.sizeDelta.x - (_canvas.sizeDelta.x * 0.5f), viewportPosition.y * _canvas.sizeDelta.y - (_canvas.sizeDelta.y * 0.5f));
            _rectTransform.anchoredPosition = canvasPosition;
        }

        public void SetLabel(string label)
        {
            // Null or empty input gives empty text, so no bare brackets appear. For example, "RED"
            // becomes "[RED]".
            _text.text = string.IsNullOrEmpty(label)? "" : $"[{label}]";
        }

        public void SetAdmin(bool b)
        {
            return;
        }

        public void SetAlpha(float alpha)
        {
            // Edits a copy of the struct and writes it back, so only the text's alpha changes.
            var color = _text.color;
            color.a = alpha;
            _text.color = color;
        }

        private void OnDespawned()
        {
            _target = null;
        }

        private void Reinitialize(IEntity p1)
        {
            _target = p1;
        }


        public class Pool : MonoMemoryPool<IEntity,UITeamLabel>
        {
            protected override void Reinitialize(IEntity p1, UITeamLabel item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(UITeamLabel item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }
    }
}
