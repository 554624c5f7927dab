/*
 * Shows the icon of the building definition that the owning BuildingButton currently holds.
 * Construct subscribes to the button's change event and finds a child Image. Each change looks up
 * a sprite in the "EntitiesIcons" atlas, keyed by the lowercased entity type name, and OnDestroy
 * detaches the handler.
 */
using Game.Managers.SpriteAtlasManager;
using UnityEngine.UI;
using Zenject;
using BuildingDef = Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonIcon : UnityEngine.MonoBehaviour
	{
		private BuildingButton _buildingButton;
		private Image          _image;
		private SpriteLoader   _spriteLoader;

		[Inject]
		public void Construct(BuildingButton buildingButton, SpriteLoader spriteLoader)
		{
			_spriteLoader           =  spriteLoader;
			_buildingButton         =  buildingButton;
			_buildingButton.BuildingDefChanged += BuildingDefChanged;
			_image                  =  GetComponentInChildren<Image>();
		}

		private void BuildingDefChanged(BuildingDef obj)
		{
			// If no child Image was found, definition changes are ignored instead of throwing.
			if (_image != null)
				_image.sprite = _spriteLoader.GetSpriteFromAtlas("EntitiesIcons", obj.EntityType.ToString().ToLower());
		}

		private void OnDestroy()
		{
			_buildingButton.BuildingDefChanged -= BuildingDefChanged;
		}
	}
}
