/*
 * A shop category tab that a Zenject factory creates with a category name. It shows that
 * category's icon, fires a selection signal when clicked, and swaps its own border sprite whenever
 * any category selection signal arrives. Construct stores the dependencies before calling
 * Initialize, so the name and sprite loader are set when Initialize uses them. Every tab listens
 * to the same signal, so clicking one marks it selected and all the others deselected.
 */
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.ShopWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopCategoryButton : MonoBehaviour
    {
        private Image _borderImage;

        private string _categoryName;

        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;

        public Image CategoryImage;
        public Sprite DeselectedSprite;
        public Sprite SelectedSprite;

        public void Initialize()
        {
            CategoryImage.sprite = _spriteLoader.GetSpriteFromAtlas("Categories", _categoryName.ToLower());
            GetComponent<Button>().onClick.AddListener(OnClick);
            _signalBus.Subscribe<ShopCategorySelectSignal>(OnCategorySelected);
            // The border is the Image on this same object, separate from CategoryImage;
            // SetSelected writes to it.
            _borderImage = GetComponent<Image>();
        }

        private void OnCategorySelected(ShopCategorySelectSignal signal)
        {
            SetSelected(signal.Category == _categoryName);
        }

        [Inject]
        public void Construct(string categoryName, SignalBus signalBus, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _categoryName = categoryName;
            Initialize();
        }

        private void OnClick()
        {
            _signalBus.Fire(new ShopCategorySelectSignal {Category = _categoryName});
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopCategorySelectSignal>(OnCategorySelected);
        }

        public void SetSelected(bool b)
        {
            _borderImage.sprite = b ? SelectedSprite : DeselectedSprite;
        }

        /// <summary>
        /// The factory's string parameter arrives as Construct's categoryName argument.
        /// </summary>
        public class Factory : PlaceholderFactory<string, ShopCategoryButton>
        {
        }
    }
}
