/*
 * Reusable text-prompt window. The caller passes a GenericInputWindowArgs as the first Show
 * argument to set the header, button labels, placeholder, initial value and OK and cancel
 * callbacks. Show also opens the on-screen keyboard. OnOkButton and Submit read the keyboard's
 * text and pass it to the OK callback, OnCancelClick calls the cancel callback, and each path
 * hides the window afterwards. Hide clears the keyboard reference, so OnOkButton and Submit do
 * nothing until the next Show.
 */
using System;
using Game.Managers.ChatManager;
using Game.Managers.TeamManager;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.UIChatInput
{
    public class UIGenericInputWindow : MonoBehaviour, IWindow
    {
        #region UnityEditor

        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private TextMeshProUGUI _okButtonText;
        [SerializeField] private TextMeshProUGUI _cancelButtonText;
        [SerializeField] private TextMeshProUGUI _placeHolderText;

        #endregion
        
        /// <summary>
        /// OK callback
        /// </summary>
        private Action<string> OkCallback;       
        
        /// <summary>
        /// Cancel callback
        /// </summary>
        private Action<string> CancelCallback;
        
        private GenericInputWindowArgs _inputArgs;
        private TouchScreenKeyboard _mobileKeyboard;

        /// <summary>
        /// Show window
        /// </summary>
        /// <param name="args"></param>
        public void Show(params object[] args)
        {
            // Show needs at least one argument, because args[0] throws IndexOutOfRangeException on
            // an empty array; an argument of any other type falls back to
            // default(GenericInputWindowArgs).
            var inputWindowArgs = args[0] is GenericInputWindowArgs ? (GenericInputWindowArgs)args[0] : default(GenericInputWindowArgs);

            gameObject.SetActive(true);
            _inputField.text = inputWindowArgs.InputValue;
            _inputField.textComponent.text = inputWindowArgs.InputValue;
            _inputField.selectionAnchorPosition = 0;
            _inputField.selectionFocusPosition = 0;
            _placeHolderText.text = inputWindowArgs.PlaceHolderText;
            _headerText.text = inputWindowArgs.HeaderText;
            _cancelButtonText.text = inputWindowArgs.CancelButtonText;
            _okButtonText.text = inputWindowArgs.OkButtonText;
            // The args are stored so that later OK and cancel handlers use the callbacks from the
            // most recent Show.
            _inputArgs = inputWindowArgs;
            // The keyboard opens with empty text rather than InputValue, and OnOkButton and Submit
            // read the keyboard, not the field, so the initial value in the field is never what
            // they submit.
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
        /// Cancel button onclick
        /// </summary>
        public void OnCancelClick()
        {
            DoCancel();
        }

        private void Update()
        {
            
        }

        private void DoCancel()
        {
            // The callback runs before Hide, so a callback that shows this window again is closed
            // at once by the Hide that follows.
            _inputArgs.CancelCallback?.Invoke();
            Hide();
        }
        
        private void DoSubmit(string text)
        {
            _inputArgs.OkCallback?.Invoke(text);
            Hide();
        }

        public void OnOkButton()
        {
            if (_mobileKeyboard != null)
            {
                var text = _mobileKeyboard.text;

                if (text.Length > 0 && _mobileKeyboard.status != TouchScreenKeyboard.Status.Canceled)
                {
                    DoSubmit(text);
                }
                else
                {
                    // With empty or canceled input, the OK button submits the placeholder text, so
                    // the placeholder serves as the default answer. Example: if nothing is typed,
                    // the OK callback receives whatever _placeHolderText currently shows.
                    DoSubmit(_placeHolderText.text);
                }
            }
        }        
        
        public void Submit()
        {
            if (_mobileKeyboard != null)
            {
                var text = _mobileKeyboard.text;

                if (text.Length > 0 && _mobileKeyboard.status != TouchScreenKeyboard.Status.Canceled)
                {
                    DoSubmit(text);
                }
                else
                {
                    // Unlike OnOkButton, Submit passes an empty string rather than the placeholder
                    // for empty or canceled input, and it still calls the OK callback, not the
                    // cancel one.
                    DoSubmit("");
                }
            }
        }

        /// <summary>
        /// Inject dependencies
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager)
        {
            windowManager.RegisterWindow(this);
        }
    }
}
