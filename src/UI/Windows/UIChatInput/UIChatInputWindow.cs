/*
 * Chat entry window that opens the on-screen keyboard when shown and sends what was typed as a
 * chat message. Show clears the input field, shows the team-chat hint only for team members,
 * resets a frame counter and opens the keyboard. Update watches the keyboard every frame. After a
 * short grace period, once the keyboard is no longer visible, Submit sends the text if it is
 * non-empty and not canceled, and then hides the window. Hide clears the keyboard reference, so
 * Submit does nothing until the next Show.
 */
using Game.Managers.ChatManager;
using Game.Managers.TeamManager;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.UIChatInput
{
    public class UIChatInputWindow : MonoBehaviour, IWindow
    {
        #region Injections

        private ChatManager _chatManager;

        #endregion

        /// <summary>
        /// Frame after show
        /// </summary>
        private int _frameAfterShow;

        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private GameObject _teamChatHelp;
        private TeamManager _teamManager;
        private TouchScreenKeyboard _mobileKeyboard;

        /// <summary>
        /// Show window
        /// </summary>
        /// <param name="args"></param>
        public void Show(params object[] args)
        {
            _teamChatHelp.SetActive(_teamManager.IsInTeam());
            gameObject.SetActive(true);
            _inputField.text = "";
            _inputField.textComponent.text = "";
            _inputField.selectionAnchorPosition = 0;
            _inputField.selectionFocusPosition = 0;
            _frameAfterShow = 0;

            // The keyboard opens with empty text, so Submit reads only what was typed on this
            // keyboard.
            _mobileKeyboard = TouchScreenKeyboard.Open("");
        }

        /// <summary>
        /// Hide window
        /// </summary>
        public void Hide()
        {
            _mobileKeyboard = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Is currently showing
        /// </summary>
        /// <returns></returns>
        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        /// <summary>
        /// Unity calls Update only while the GameObject is active, so the counter advances only
        /// while the window is shown.
        /// </summary>
        private void Update()
        {
            _frameAfterShow++;

            // The > 5 check means a keyboard that is not visible can only trigger Submit from the
            // sixth Update after Show, when the counter reaches 6.
            if (_mobileKeyboard != null &&
                !TouchScreenKeyboard.visible &&
                _frameAfterShow > 5)
                Submit();
        }

        public void Submit()
        {
            if (_mobileKeyboard != null)
            {
                var text = _mobileKeyboard.text;

                // Empty text and a canceled keyboard are handled the same way: nothing is sent,
                // and the window is only hidden.
                if (text.Length > 0 && _mobileKeyboard.status != TouchScreenKeyboard.Status.Canceled)
                {
                    _chatManager.SendTextMessage(text);
                    Hide();
                }
                else
                {
                    Debug.Log("Empty text entered");
                    Hide();
                }
            }
        }

        /// <summary>
        /// Inject dependencies
        /// </summary>
        [Inject]
        public void Construct(ChatManager chatManager, WindowManager windowManager, TeamManager teamManager)
        {
            _teamManager = teamManager;
            _chatManager = chatManager;
            windowManager.RegisterWindow(this);
        }
    }
}
