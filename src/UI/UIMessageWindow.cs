/*
 * Modal message window registered with the window manager. Show takes a localization key as its
 * first argument and displays the translated text. ShowLockDown displays a fixed lockdown text
 * filled with a given message. The OK button hides the window, and Construct hides it right after
 * registering so it starts closed.
 */
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI
{
    public class UIMessageWindow : MonoBehaviour, IWindow
    {
        private LocalizationSystem _localizationSystem;

        [SerializeField] private Button _okButton;

        [SerializeField] private TextMeshProUGUI _text;

        public void Show(params object[] args)
        {
            // args[0] must be a string key. Calling Show with no arguments throws, and a
            // non-string argument fails the cast.
            _text.text = _localizationSystem.__((string) args[0]);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }
        

        [Inject]
        public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            windowManager.RegisterWindow(this);
            // Removed again in OnDestroy so the button holds no reference to a destroyed window.
            _okButton.onClick.AddListener(OnOkClick);
            // Construct hides the window at once so it stays closed until Show or ShowLockDown is
            // called.
            Hide();
        }

        private void OnDestroy()
        {
            _okButton.onClick.RemoveListener(OnOkClick);
        }

        private void OnOkClick()
        {
            Hide();
        }
        
        public void ShowLockDown(string msg)
        {
            // Unlike Show, the key is fixed and msg is passed to the localizer as an extra
            // argument.
            _text.text = _localizationSystem.__("ui.mainmenu.lockdown", msg);
            gameObject.SetActive(true);
        }
    }
}
