using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI.Windows.SettingsWindow {
    /// <summary>
    /// Custom event Trigger  for the volume slider in the settings window. On pointer up, it will test the sound volume setting.
    /// </summary>
    public class VolumeSliderListener : MonoBehaviour, IPointerUpHandler {
        /// <summary>
        /// Raises the pointer up event.
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnPointerUp(PointerEventData eventData) {
            // Fires only when the pointer is released, so the test sound plays once per drag
            // instead of on every value change.
            OnOnPointerUpEvent();
        }

        /// <summary>
        /// The event that is fired on pointer up.
        /// </summary>
        public event Action OnPointerUpEvent;

        /// <summary>
        /// Called on onPointerUpEvent.
        /// </summary>
        protected virtual void OnOnPointerUpEvent() {
            // Null check guards against firing with no subscribers.
            if (OnPointerUpEvent != null) {
                OnPointerUpEvent();
            }
        }
    }
}
