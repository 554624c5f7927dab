/*
 * Runs pooled building buttons, each bound to one building definition, and shows whether that
 * building can be built. The memory pool's Reinitialize hands a definition to the button. The
 * button stores it and raises BuildingDefChanged, so BuildingButtonDescription rewrites its
 * localized text. It then recolors its availability image and, when the definition's category is
 * the one the list currently shows, shows or hides itself. Availability signals from the signal
 * bus trigger the same refresh, but only for the entity type the button holds. Pointer presses are
 * forwarded as OnButtonClick, and Select and Deselect toggle the Image on the button's own object.
 */
namespace Game.UI.Windows.BuildingWindow {
    public class BuildingButton : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IEventSystemHandler {
        // Fields
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image AviabilityImage;
        [UnityEngine.SerializeField]
        private UnityEngine.Color AviableColor;
        [UnityEngine.SerializeField]
        private UnityEngine.Color UnaviableColor;
        private Game.Managers.BuildingManager.Interfaces.IBuildingManager _buildingManager;
        private BuildingList _buildingList;
        private Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef _def;
        private bool _isAviable;
        /// <summary>
        /// This is the Image on this same object, fetched in Construct, so Select and Deselect work
        /// only after injection has run.
        /// </summary>
        private UnityEngine.UI.Image _selectionImage;
        private Zenject.SignalBus _signalBus;

        // Events
        public event System.Action<BuildingButton> OnButtonClick;
        public event System.Action<Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef> BuildingDefChanged;

        // Methods
        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
            OnOnButtonClick(this);
        }

        [Zenject.InjectAttribute]
        public void Construct(Zenject.SignalBus signalBus, Game.Managers.BuildingManager.Interfaces.IBuildingManager buildingManager, BuildingList buildList) {
            _buildingList = buildList;
            _signalBus = signalBus;
            _buildingManager = buildingManager;
            _selectionImage = GetComponent<UnityEngine.UI.Image>();
            // OnDestroy releases this subscription; the null-conditional there covers a button
            // destroyed before Construct ever ran.
            _signalBus.Subscribe<Game.Managers.BuildingManager.Signals.BuildingAviabilityChangedSignal>(OnAviabilityChanged);
        }

        private void OnAviabilityChanged(Game.Managers.BuildingManager.Signals.BuildingAviabilityChangedSignal signal) {
            // Signals for other entity types are ignored, and nothing updates until the pool has
            // assigned a definition.
            if (_def != null && _def.EntityType == signal.EntityType) {
                UpdateAviability();
            }
        }

        private void UpdateAviability() {
            if (_def == null) {
                return;
            }
            // Active state changes only when the button belongs to the category being shown, so
            // buttons of other categories keep their current active state.
            if (_def.Category == _buildingList.GetCurrentCategory()) {
                gameObject.SetActive(!_buildingManager.IsHidden(_def));
            }
            // The color is refreshed whatever the category, so a hidden button already has the
            // right tint when its category is shown.
            AviabilityImage.color = _buildingManager.IsCanBuild(_def.EntityType) ? AviableColor : UnaviableColor;
        }

        private void OnDestroy() {
            _signalBus?.TryUnsubscribe<Game.Managers.BuildingManager.Signals.BuildingAviabilityChangedSignal>(OnAviabilityChanged);
        }

        private void Reinitialize(Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef p1) {
            _def = p1;
            // The event fires before UpdateAviability, so listeners such as the description text
            // update even if the refresh then deactivates the button.
            InvokeOnDefChanged(p1);
            UpdateAviability();
        }

        protected virtual void InvokeOnDefChanged(Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef obj) {
            BuildingDefChanged?.Invoke(obj);
        }

        protected virtual void OnOnButtonClick(BuildingButton obj) {
            OnButtonClick?.Invoke(obj);
        }

        public void Select() {
            _selectionImage.enabled = true;
        }

        public void Deselect() {
            _selectionImage.enabled = false;
        }

        public Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef GetBuildingDef() {
            return _def;
        }

        // Nested Types
        public class Pool : Zenject.MonoMemoryPool<Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef, BuildingButton> {
            // Methods
            protected override void Reinitialize(Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef p1, BuildingButton item) {
                // The base call runs first, then the button receives the definition, so every
                // spawn repeats the event and the availability refresh for the new definition.
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
    }

    public class BuildingButtonDescription : UnityEngine.MonoBehaviour {
        // Fields
        private BuildingButton _buildingButton;
        private Game.Systems.LocalizationSystem.LocalizationSystem _localizationSystem;
        private UnityEngine.UI.Text _text;

        // Methods
        [Zenject.InjectAttribute]
        public void Construct(BuildingButton buildingButton, Game.Systems.LocalizationSystem.LocalizationSystem localizationSystem) {
            _localizationSystem = localizationSystem;
            _buildingButton = buildingButton;
            // OnDestroy removes this handler so the button does not keep calling a destroyed
            // description.
            _buildingButton.BuildingDefChanged += BuildingDefChanged;
            _text = GetComponentInChildren<UnityEngine.UI.Text>();
        }

        private void BuildingDefChanged(Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef obj) {
            // The definition's Description is passed as the key to the localization system, and
            // the result replaces the child Text's content.
            _text.text = _localizationSystem._(obj.Description, false);
        }

        private void OnDestroy() {
            _buildingButton.BuildingDefChanged -= BuildingDefChanged;
        }
    }
}
