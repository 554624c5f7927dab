/*
 * Switches between tab panels driven by the child Buttons. Button i selects _tabs[i], so _tabs
 * needs at least one entry per button, in the same order. A click on a button carrying
 * TabRequireAuth while the user is not authenticated opens the AuthWindow instead of switching.
 * Start selects _defaultTab and relies on Zenject having called Construct to fill _buttons first.
 */
using Game.Managers.AuthManager;
using Game.UI.Windows;
using Game.UI.Windows.AuthWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Classes
{
    public class TabController : MonoBehaviour
    {
        private Button[] _buttons;

        [SerializeField] private int _defaultTab;

        [SerializeField] private AnimatedTabContent[] _tabs;
        
        private bool _ignoreLastTab;
        private AuthManager _authManager;
        private WindowManager _windowManager;

        [Inject]
        public void Construct(AuthManager authManager, WindowManager windowManager)
        {
            _windowManager = windowManager;
            _authManager = authManager;
            _buttons = GetComponentsInChildren<Button>();
            for (var i = 0; i < _buttons.Length; i++)
            {
                // Copies the loop variable so each listener keeps its own index; a lambda
                // capturing i directly would share it and see its final value.
                var index = i;
                _buttons[i].onClick.AddListener(() => OnButtonClick(index));
            }
        }

        private void Start()
        {
            OnButtonClick(_defaultTab);
        }

        private void OnButtonClick(int index)
        {
            if (_ignoreLastTab && index == _buttons.Length - 1)
            {
                return;
            }

            for (var i = 0; i < _buttons.Length; i++)
            {
                if (i == index && _buttons[i].gameObject.GetComponent<TabRequireAuth>() && !_authManager.IsAuthenticated())
                {
                    // Returns before any tab changes, so the previously selected tab stays
                    // selected.
                    _windowManager.Show<AuthWindow>();
                    return;
                }
            }

            for (var i = 0; i < _buttons.Length; i++)
            {
                if (i == index)
                {
                    // The active checks avoid re-running Show on an open tab and Hide on one that
                    // is already closed.
                    if (!_tabs[i].gameObject.activeSelf)
                    {
                        _tabs[i].Show();
                    }
                }
                else
                {
                    if (_tabs[i].gameObject.activeSelf)
                    {
                        _tabs[i].Hide();
                    }
                }

                // The selected tab's button is disabled, so clicking it again cannot re-run the
                // switch.
                _buttons[i].interactable = i != index;
            }
        }
    }
}
