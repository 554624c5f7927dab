/*
 * Defines the craft window's toolbar button and the installer that builds the craft window. The
 * button shows a flag when a craft becomes available for an item type that has not been flagged
 * before. It clears the flag on entering the Gameplay state or when clicked, and it toggles the
 * craft window, hiding the inventory, team, map and shop windows before showing it. The installer
 * declares the craft signals and instantiates the window prefab under the canvas's Windows
 * transform. It binds the window's child panels as singletons found inside it, and sets up pools
 * and a factory for list buttons, price slots and category buttons under fixed child paths.
 */
namespace Game.UI.Windows.CraftWindow {
    public class CraftWindowButton : UnityEngine.MonoBehaviour {
        // Fields
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _flag;
        private Zenject.SignalBus _signalBus;
        private Game.UI.Windows.WindowManager _windowManager;
        /// <summary>
        /// This records item types that have ever raised the flag and is never cleared. Each type
        /// can therefore raise the flag at most once in the button's lifetime, even if its
        /// availability goes off and on again.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<ServerDefinitions.ItemType> _flaggedTypes = new System.Collections.Generic.HashSet<ServerDefinitions.ItemType>();

        // Methods
        [Zenject.InjectAttribute]
        public void Construct(Game.UI.Windows.WindowManager windowManager, Zenject.SignalBus signalBus) {
            _signalBus = signalBus;
            _windowManager = windowManager;
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnButtonClick);
            _flag.gameObject.SetActive(false);
            _signalBus.Subscribe<Game.Managers.CraftManager.Signals.CraftAviabilityChangedSignal>(OnCraftAviabilityChanged);
            _signalBus.Subscribe<Game.Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnGameStateChanged(Game.Managers.GameManager.Signals.GameStateChangedSignal signal) {
            // Only the Gameplay state clears the flag; other state changes leave it as it is.
            if (signal.CurrentGameState == Game.Managers.GameManager.GameState.Gameplay) {
                _flag.gameObject.SetActive(false);
            }
        }

        private void OnCraftAviabilityChanged(Game.Managers.CraftManager.Signals.CraftAviabilityChangedSignal signal) {
            // Signals saying a craft became unavailable never lower the flag; only a click or
            // entering Gameplay does.
            if (signal.Aviable && !_flaggedTypes.Contains(signal.ItemType)) {
                _flaggedTypes.Add(signal.ItemType);
                _flag.gameObject.SetActive(true);
            }
        }

        private void OnDestroy() {
            _signalBus?.TryUnsubscribe<Game.Managers.CraftManager.Signals.CraftAviabilityChangedSignal>(OnCraftAviabilityChanged);
            _signalBus?.TryUnsubscribe<Game.Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnButtonClick() {
            // The flag is cleared on every click, whether the window is being opened or closed.
            _flag.gameObject.SetActive(false);
            if (_windowManager.GetWindow<CraftWindow>().IsShowing()) {
                _windowManager.Hide<CraftWindow>();
                return;
            }
            // These windows are hidden before Show, so none of them stays open beside the craft
            // window.
            _windowManager.Hide<Game.UI.Windows.InventoryWindow.Views.InventoryView>();
            _windowManager.Hide<Game.UI.Windows.TeamWindow.TeamWindow>();
            _windowManager.Hide<Game.UI.Windows.MapWindow.MapWindow>();
            _windowManager.Hide<Game.UI.Windows.ShopWindow.ShopWindow>();
            _windowManager.Show<CraftWindow>();
        }

        /// <summary>
        /// Click lets other code trigger the same toggle as a real button press.
        /// </summary>
        public void Click() {
            OnButtonClick();
        }
    }

    public class CraftWindowInstaller : Zenject.Installer<CraftWindowInstaller> {
        // Fields
        [Zenject.InjectAttribute(Id = "CraftButtonPrefab")]
        public UnityEngine.GameObject ButtonPrefab;
        [Zenject.InjectAttribute(Id = "CraftCategoryButtonPrefab")]
        public UnityEngine.GameObject CategoryButtonPrefab;
        [Zenject.InjectAttribute(Id = "CraftPriceSlotPrefab")]
        public UnityEngine.GameObject PriceSlotPrefab;
        [Zenject.InjectAttribute(Id = "CraftWindowPrefab")]
        public UnityEngine.GameObject WindowPrefab;

        // Methods
        public override void InstallBindings() {
            Zenject.SignalExtensions.DeclareSignal<Game.UI.Windows.CraftWindow.Signals.CraftCategorySelectSignal>(Container);
            Zenject.SignalExtensions.DeclareSignal<Game.UI.Windows.CraftWindow.Signals.CraftItemSelectedSignal>(Container);

            // NonLazy instantiates the window during installation; the bindings below all find
            // their components inside this instance.
            Container.BindInterfacesAndSelfTo<CraftWindow>()
                .FromComponentInNewPrefab(WindowPrefab)
                .UnderTransform(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("Windows"))
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftList>()
                .FromMethod<CraftList>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftList>())
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftCategoryList>()
                .FromMethod<CraftCategoryList>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftCategoryList>())
                .AsSingle()
                .NonLazy();

            // Each craft button comes from its own subcontext prefab and is parented to the list's
            // scroll content at the path "Scroll View/Viewport/Content".
            Container.BindMemoryPool<CraftButton, CraftButton.Pool>()
                .FromSubContainerResolve()
                .ByNewContextPrefab(ButtonPrefab)
                .UnderTransform(x => x.Container.Resolve<CraftList>().transform.Find("Scroll View/Viewport/Content"));

            Container.BindInterfacesAndSelfTo<CraftRecipeIcon>()
                .FromMethod<CraftRecipeIcon>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipeIcon>())
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftRecipeName>()
                .FromMethod<CraftRecipeName>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipeName>())
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftRecipeDescription>()
                .FromMethod<CraftRecipeDescription>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipeDescription>())
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftRecipePrice>()
                .FromMethod<CraftRecipePrice>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipePrice>())
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftRecipeSlider>()
                .FromMethod<CraftRecipeSlider>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipeSlider>())
                .AsSingle()
                .NonLazy();

            // Category buttons are created through a factory that takes a string argument and
            // places them directly under the category list.
            Container.BindFactory<string, CraftCategoryButton, CraftCategoryButton.Factory>()
                .FromComponentInNewPrefab(CategoryButtonPrefab)
                .UnderTransform(x => x.Container.Resolve<CraftCategoryList>().transform);

            // Price slots are pooled and parented to "RightPanel/Price" inside the window.
            Container.BindMemoryPool<CraftRecipePriceItem, CraftRecipePriceItem.Pool>()
                .FromComponentInNewPrefab(PriceSlotPrefab)
                .UnderTransform(x => x.Container.Resolve<CraftWindow>().transform.Find("RightPanel/Price"));

            Container.BindInterfacesAndSelfTo<CraftRecipeButton>()
                .FromMethod<CraftRecipeButton>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipeButton>())
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<CraftRecipeLock>()
                .FromMethod<CraftRecipeLock>(x => x.Container.Resolve<CraftWindow>().GetComponentInChildren<CraftRecipeLock>())
                .AsSingle()
                .NonLazy();
        }
    }
}

namespace Game.UI.Windows.CraftWindow.Signals {
    /// <summary>
    /// Category holds the string carried with a category selection.
    /// </summary>
    public class CraftCategorySelectSignal {
        // Fields
        public string Category;
    }

    /// <summary>
    /// CraftDef holds the craft definition carried with an item selection.
    /// </summary>
    public class CraftItemSelectedSignal {
        // Fields
        public Game.Managers.CraftManager.CraftConfiguration.CraftDef CraftDef;
    }
}
