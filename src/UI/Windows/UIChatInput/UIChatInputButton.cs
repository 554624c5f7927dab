/*
 * A button that opens the chat input window only when it is closed; a click while the window is
 * open does nothing. Click runs the same check from code.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.UIChatInput
{
    public class UIChatInputButton : MonoBehaviour
    {
        private WindowManager _windowManager;

        /// <summary>
        /// Inject dependencies
        /// </summary>
        [Inject]
        public void Construct(
            WindowManager windowManager
            )
        {
            _windowManager = windowManager;
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }


        private void OnButtonClick()
        {
            if (_windowManager.GetWindow<UIChatInputWindow>().IsShowing() == false)
                _windowManager.Show<UIChatInputWindow>();
        }

        public void Click()
        {
            OnButtonClick();
        }
    }
}
