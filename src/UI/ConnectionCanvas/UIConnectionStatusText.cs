/*
 * Writes connection status strings into the TextMeshPro label that the connection canvas installer
 * injects; SetText replaces the whole text.
 */
using Game.Managers.ConnectionManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.ConnectionCanvas
{
  public class UIConnectionStatusText : MonoBehaviour
  {
      private ConnectionStateChangedSignal _connectionStateChangedSignal;
      private TextMeshProUGUI _textField;
      
      [Inject]
      public void Construct(TextMeshProUGUI textField)
      {
          _textField = textField;
      }

      public void SetText(string text)
      {
          _textField.text = text;
      }
    }
}
