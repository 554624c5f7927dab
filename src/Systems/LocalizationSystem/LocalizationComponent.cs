/*
 * Translates the text of a Text or TextMeshProUGUI on the same object once, at injection, using
 * the current text as the lookup key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Systems.LocalizationSystem
{
    public class LocalizationComponent : MonoBehaviour
    {
        [Inject]
        public void Construct(LocalizationSystem localizationSystem)
        {
            Text uiText = GetComponent<Text>();
            if (uiText != null)
            {
                // Text with no matching key is left unchanged, because the lookup returns the key
                // itself.
                uiText.text = localizationSystem._(uiText.text);
            }

            TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();
            if (textMesh != null)
            {
                textMesh.text = localizationSystem._(textMesh.text);
            }
        }
    }
}
