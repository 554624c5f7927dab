/*
 * Places one map marker and its name label inside the parent rect from a position given in 0..1 of
 * the parent's size, and shows or hides the marker.
 */
using Game.Helpers;
using TMPro;
using UnityEngine;

namespace Game.UI.Windows.MapWindow
{
    public class MapWindowNavigationPoint : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public RectTransform RectTransform;

        private Timer _timer = new Timer(1, -1);
        
        public void Toggle(bool flag)
        {
            gameObject.SetActive(flag);
        }

        public void SetData(float x, float y, string name)
        {
            var parentSize = ((RectTransform)RectTransform.parent).rect.size;
            // Maps 0..1 to an offset from the parent's centre; e.g. x = 0.75 on a 200-wide parent
            // gives 50.
            RectTransform.anchoredPosition = new Vector2((x-0.5f) * parentSize.x,
                (y-0.5f) * parentSize.y);
           
            Vector2 textPivot;
            Vector2 textPosition;

            var size = RectTransform.rect.size;

            textPivot = new Vector2();
            textPosition = new Vector2();
            // Which half the point lies in sets the label's pivot and offset so the text extends
            // toward the centre and stays inside the map; e.g. x < 0.5 pins the label's left edge
            // half a marker width to the right of the marker.
            if (x < 0.5f)
            {
                textPivot.x = 0;
                textPosition.x = size.x / 2f;
            }
            else
            {
                textPivot.x = 1;
                textPosition.x = -size.x / 2f;
            }

            if (y < 0.5f)
            {
                textPivot.y = 0;
                textPosition.y = size.y / 2f;
            }
            else
            {
                textPivot.y = 1;
                textPosition.y = -size.y / 2f;
            }
            
            Text.text = name;
            Text.rectTransform.pivot = textPivot;
            Text.rectTransform.anchoredPosition = textPosition;
        }
    }
}
