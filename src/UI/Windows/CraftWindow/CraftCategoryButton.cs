/*
 * Shows one craft category tab and keeps its highlight in sync through the SignalBus. A click
 * fires CraftCategorySelectSignal with this tab's name. Every tab listens for that signal and
 * swaps its border sprite, so exactly the matching tab shows SelectedSprite. Tabs are built
 * through Factory with the category name as the injected argument.
 */
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.CraftWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftCategoryButton : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<string, CraftCategoryButton>
        {
        }

        private Image _borderImage;
        private string _categoryName;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;
        public Image CategoryImage;
        public Sprite DeselectedSprite;
        public Sprite SelectedSprite;

        public void Initialize()
        {
            // Loads the icon from the "Categories" atlas under the lowercased category name, so a
            // category named Tools looks up tools.
            CategoryImage.sprite = _spriteLoader.GetSpriteFromAtlas("Categories", _categoryName.ToLower());
            GetComponent<Button>().onClick.AddListener(OnClick);
            _signalBus.Subscribe<CraftCategorySelectSignal>(OnCategorySelected);
            // The border is the Image on this object, while CategoryImage is a separate assigned
            // image for the icon.
            _borderImage = GetComponent<Image>();
        }

        private void OnCategorySelected(CraftCategorySelectSignal signal)
        {
            // A tab compares the broadcast category with its own name, so a tab also reacts to its
            // own click.
            SetSelected(signal.Category == _categoryName);
        }

        [Inject]
        public void Construct(string categoryName, SignalBus signalBus, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _categoryName = categoryName;
            // Initialize runs only after all three fields are assigned, because it uses the sprite
            // loader, the bus and the name.
            Initialize();
        }


        private void OnClick()
        {
            
            _signalBus.Fire(new CraftCategorySelectSignal
            {
                Category = _categoryName
            });
        }

        private void OnDestroy()
        {
            // The null-conditional call covers an object destroyed before injection, when the bus
            // was never set.
            _signalBus?.TryUnsubscribe<CraftCategorySelectSignal>(OnCategorySelected);
        }

        public void SetSelected(bool b)
        {
            _borderImage.sprite = b ? SelectedSprite : DeselectedSprite;
        }
    }
}
