/*
 * A single unlocked-recipe row showing a sprite, a header and level text, taken from a Zenject
 * memory pool. The pool's hooks call the row's private methods. Spawning activates the object and
 * fills the three UI fields from the spawn arguments, and despawning deactivates it, so IsActive
 * tells whether a row is in use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.WillUnlockedWindow
{
    public class WillUnlockedRecipe : MonoBehaviour
    {
        public bool IsActive => gameObject.activeSelf;
        [SerializeField] private Image              _recipeImage;
        [SerializeField] private TextMeshProUGUI    _recipeHeaderText;
        [SerializeField] private TextMeshProUGUI    _recipeLevelText;

        private void Reinitialize(Sprite image, string header, string level)
        {
            gameObject.SetActive(true);
            _recipeImage.sprite = image;
            _recipeHeaderText.text = header;
            _recipeLevelText.text = level;
        }

        private void OnDespawned()
        {
            gameObject.SetActive(false);
        }

        private void OnSpawned()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Spawn arguments are image, header and level, in that order; the level arrives as text
        /// already formatted.
        /// </summary>
        public class Pool : MonoMemoryPool<Sprite, string, string, WillUnlockedRecipe>
        {
            protected override void Reinitialize(Sprite image, string header, string level, WillUnlockedRecipe item)
            {
                base.Reinitialize(image, header, level, item);
                item.Reinitialize(image, header, level);
            }

            protected override void OnDespawned(WillUnlockedRecipe item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }

            protected override void OnSpawned(WillUnlockedRecipe item)
            {
                item.OnSpawned();
            }
        }
    }
}
