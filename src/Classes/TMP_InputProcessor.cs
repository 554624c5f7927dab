/*
 * Replaces :name: tokens typed into a TextMeshPro input field with the character of the matching
 * sprite in TextMeshPro's default sprite asset, on every value change.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace Game.Classes
{
    [RequireComponent(typeof(TMP_InputField))]
    public class TMP_InputProcessor : MonoBehaviour
    {
        private TMP_InputField _inputField;
        private Regex _regex;

        public void Awake()
        {
            _inputField = GetComponent<TMP_InputField>();
            _inputField.onValueChanged.AddListener(OnValueChanged);
            // Lazy word characters between two colons: ":smile:" captures "smile", while text with
            // no closing colon never matches.
            _regex = new Regex(@":(\w+?):");
        }

        private void OnValueChanged(string arg0)
        {
            var text = _regex.Replace(arg0, delegate(Match match)
            {
                var textToReplace = match.Groups[1].Value;
                var index = TMP_Settings.defaultSpriteAsset.GetSpriteIndexFromName(textToReplace);
                // Names missing from the sprite asset give index -1 and keep the original token
                // text.
                return index > -1
                    ? char.ConvertFromUtf32(TMP_Settings.defaultSpriteAsset.spriteInfoList[index].unicode).ToString()
                    : match.Value;
            });

            // Assigning text raises onValueChanged again; that second pass finds nothing new to
            // replace, returns identical text, and this check ends the loop.
            if (text != arg0)
            {
                _inputField.text = text;
            }
        }
    }
}
