/*
 * Keeps the Image on this GameObject in step with the selected building by loading a sprite from
 * the "Buildings" atlas on each BuildingItemSelectedSignal.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.UI.Windows.BuildingWindow.Signals;
    using Game.Managers.SpriteAtlasManager;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class BuildingRecipeIcon : MonoBehaviour
    {
        private Image _image;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;

        [Inject]
        public void Construct(SignalBus signalBus, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _image = GetComponent<Image>();
        }
        
        private void OnDefChanged(BuildingItemSelectedSignal signal)
        {
            // The sprite name is the entity type's enum name in lower case, so atlas entries must
            // be named that way; for example, a type named Farm would look up "farm".
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Buildings", signal.BuildingDef.EntityType.ToString().ToLower());
        }
        
        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
        }
    }
}
