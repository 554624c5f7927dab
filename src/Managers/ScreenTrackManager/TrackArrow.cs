/*
 * UI arrow with a TextMeshPro label, which ScreenTrackManager uses to point at off-screen members.
 * It caches its RectTransform and child text when injected, then exposes setters for the label's
 * text, color and orientation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Managers.ScreenTrackManager {
    public class TrackArrow : MonoBehaviour {
        private RectTransform _rectTransform;
        private TextMeshProUGUI _textMesh;

        [Inject]
        public void Construct() {
            _rectTransform = GetComponent<RectTransform>();
            _textMesh = GetComponentInChildren<TextMeshProUGUI>();
        }

        public RectTransform GetRectTransform() {
            return _rectTransform;
        }

        public void SetText(string text) {
            _textMesh.text = text;
        }

        public void SetTextColor(Color color) {
            _textMesh.color = color;
        }

        public void SetTextFlip(bool flag) {
            if ( flag ) {
                // Scaling by -1 on both axes turns the label 180 degrees, and switching to left
                // alignment keeps it on the same visual side.
                _textMesh.rectTransform.localScale = new Vector3(-1f, -1f, 1f);
                _textMesh.horizontalAlignment = HorizontalAlignmentOptions.Left;
            } else {
                _textMesh.rectTransform.localScale = Vector3.one;
                _textMesh.horizontalAlignment = HorizontalAlignmentOptions.Right;
            }
        }

        public class Pool : MonoMemoryPool<TrackArrow> {
        }
    }
}
