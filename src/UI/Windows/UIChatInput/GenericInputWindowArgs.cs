/*
 * Configures a text input window: header, button and placeholder texts, an initial value, an OK
 * callback taking a string, and a cancel callback.
 */
using System;

namespace Game.UI.Windows.UIChatInput
{
    public struct GenericInputWindowArgs
    {
        public string HeaderText;
        public string OkButtonText;
        public string CancelButtonText;
        public string PlaceHolderText;
        public string InputValue;

        public Action<string> OkCallback;
        public Action CancelCallback;
    }
}
