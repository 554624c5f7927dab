/*
 * A tab button for one building category. The factory passes the category name into Construct,
 * which calls Initialize. The icon comes from the "Categories" atlas, keyed by the lowercased
 * name, and a click fires CategorySelectSignal with that name. Every such signal gives the
 * selected border sprite only to the button whose name matches.
 */
using Game.Managers.SpriteAtlasManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.BuildingWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingCategoryButton : UnityEngine.MonoBehaviour
	{
		private Image   _borderImage;
		private string  _categoryName;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private SpriteLoader _spriteLoader;

		public Image    CategoryImage;
		public Sprite   DeselectedSprite;
		public Sprite   SelectedSprite;
		
		public void Initialize()
		{
			CategoryImage.sprite = _spriteLoader.GetSpriteFromAtlas("Categories", _categoryName.ToLower());
			GetComponent<Button>().onClick.AddListener(OnClick);
			_signalBus.Subscribe<CategorySelectSignal>(OnCategorySelected);
			// The border is the button's own Image, so SetSelected works only after Initialize has
			// run.
			_borderImage = GetComponent<Image>();
		}

		private void OnCategorySelected(CategorySelectSignal signal)
		{
			SetSelected(signal.Category == _categoryName);
		}

		[Inject]
		public void Construct(string categoryName, SpriteLoader spriteLoader, SignalBus signalBus)
		{
			_signalBus   = signalBus;
			_spriteLoader = spriteLoader;
			_categoryName = categoryName;
			Initialize();
		}

		private void OnClick()
		{
			_signalBus.Fire(new CategorySelectSignal{Category = _categoryName});
		}

		private void OnDestroy()
		{
			_signalBus?.TryUnsubscribe<CategorySelectSignal>(OnCategorySelected);
		}

		public void SetSelected(bool b)
		{
			_borderImage.sprite = b ? SelectedSprite : DeselectedSprite;
		}

		public class Factory : PlaceholderFactory<string, BuildingCategoryButton>
		{
		}
	}
}
