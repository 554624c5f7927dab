/*
 * Handles the chest window, a view and a controller that coordinate through the signal bus and the
 * server connection. When the server sends RPCOpenChest, the controller records the chest id,
 * opens the inventory and chest windows filled from the chest entity's controller, and schedules a
 * layout rebuild. Slot clicks and the Take All button fire signals, which the controller turns
 * into network messages carrying the current chest id. ChestUpdatedSignal refreshes the slots only
 * for the chest that is open. Each frame while the window shows, the controller closes it once the
 * player is more than 5 units from the chest.
 */
namespace Game.UI.Windows.ChestWindow {
    public class ChestClickSignal {
        // Fields
        public int Index;
    }

    public class ChestTakeAllClickSignal {
    }

    public class ChestUpdatedSignal {
        // Fields
        public ulong Id;
        public Game.UI.Windows.InventoryWindow.InventorySlot[] Slots;
    }

    public class ChestWindow : UnityEngine.MonoBehaviour, Game.UI.Windows.Interfaces.IWindow, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IPointerExitHandler {
        // Fields
        public UnityEngine.UI.Button CloseButton;
        public UnityEngine.UI.Button TakeAllButton;
        private UnityEngine.CanvasGroup _canvasGroup;
        private UnityEngine.UI.GridLayoutGroup _grid;
        private Game.Managers.ItemManager.ItemManager _itemManager;
        private UnityEngine.RectTransform _rectTransform;
        private Zenject.SignalBus _signalBus;
        private Game.UI.Windows.InventoryWindow.Views.InventorySlotView[] _slotViews;
        private Game.UI.Windows.WindowManager _windowManager;

        // Methods
        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
            // Hovering makes the window fully opaque, and leaving it drops it back to 0.8 alpha.
            _canvasGroup.alpha = 1f;
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) {
            _canvasGroup.alpha = 0.8f;
        }

        public void Show(params object[] args) {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
        }

        public void Hide() {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
            // Closing the chest also closes the inventory, which was opened together with it, but
            // only if the inventory is still showing.
            if (_windowManager.GetWindow<Game.UI.Windows.InventoryWindow.Views.InventoryView>().IsShowing()) {
                _windowManager.Hide<Game.UI.Windows.InventoryWindow.Views.InventoryView>();
            }
        }

        public bool IsShowing() {
            return gameObject.activeSelf;
        }

        private void Awake() {
            _canvasGroup = GetComponent<UnityEngine.CanvasGroup>();
            _rectTransform = GetComponent<UnityEngine.RectTransform>();
            _grid = GetComponentInChildren<UnityEngine.UI.GridLayoutGroup>();
        }

        [Zenject.InjectAttribute]
        public void Construct(Game.UI.Windows.WindowManager windowManager, Game.Managers.ItemManager.ItemManager itemManager, Zenject.SignalBus signalBus) {
            _signalBus = signalBus;
            _itemManager = itemManager;
            _windowManager = windowManager;
            windowManager.RegisterWindow(this);
            CloseButton.onClick.AddListener(OnCloseButtonClick);
            TakeAllButton.onClick.AddListener(OnTakeAllButtonClick);
            // The slot views are collected once, and their order in the hierarchy fixes the index
            // each view reports.
            _slotViews = GetComponentsInChildren<Game.UI.Windows.InventoryWindow.Views.InventorySlotView>();
            for (int i = 0; i < _slotViews.Length; i++) {
                // Copying into a local gives each lambda its own index; capturing the shared loop
                // variable would make every click report the final value, _slotViews.Length.
                int index = i;
                _slotViews[i].OnClick += () => OnSlotClick(index);
            }
        }

        private void OnSlotClick(int index) {
            _signalBus.Fire(new ChestClickSignal { Index = index });
        }

        private void OnTakeAllButtonClick() {
            _signalBus.Fire(new ChestTakeAllClickSignal());
        }

        private void OnCloseButtonClick() {
            Hide();
        }

        private void OnDestroy() {
            CloseButton.onClick.RemoveListener(OnCloseButtonClick);
            TakeAllButton.onClick.RemoveListener(OnTakeAllButtonClick);
        }

        public void Refresh(Game.UI.Windows.InventoryWindow.InventorySlot[] slots) {
            for (int i = 0; i < _slotViews.Length; i++) {
                // Views beyond the number of slots are hidden, and slots with a zero count are
                // cleared rather than filled, so stale items never remain visible.
                if (i < slots.Length) {
                    _slotViews[i].gameObject.SetActive(true);
                    if (slots[i].Count > 0) {
                        _slotViews[i].Set(slots[i].Count, slots[i].ItemType, slots[i].Durability, _itemManager.GetDurability(slots[i].ItemType));
                    } else {
                        _slotViews[i].Clear();
                    }
                } else {
                    _slotViews[i].gameObject.SetActive(false);
                }
            }

            // This picks the grid's column count from the slot count. Five is checked first, so 10
            // or 20 give 5, 8 gives 4, 9 gives 3, and 7 falls through to 5. An empty array also
            // gives 5, since 0 % 5 is 0.
            int count = slots.Length;
            if (count % 5 == 0) {
                _grid.constraintCount = 5;
                return;
            }
            if (count % 4 == 0) {
                _grid.constraintCount = 4;
                return;
            }
            if (count % 3 == 0) {
                _grid.constraintCount = 3;
                return;
            }
            _grid.constraintCount = 5;
        }

        public void RefreshLayout() {
            StartCoroutine(_RefreshLayout());
        }

        /// <summary>
        /// Waiting one frame lets the newly activated window and refreshed slots settle before the
        /// rect transform and layout are forced to rebuild.
        /// </summary>
        private System.Collections.IEnumerator _RefreshLayout() {
            yield return null;
            _rectTransform.ForceUpdateRectTransforms();
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(_rectTransform);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
        }
    }

    public class ChestWindowController : System.IDisposable, Zenject.ITickable {
        // Fields
        private readonly ChestWindow _chestWindow;
        private readonly Game.Managers.ConnectionManager.ConnectionManager _connectionManager;
        private readonly Game.Managers.EntityManager.EntityManager _entityManager;
        private readonly Game.Managers.InputManager.IInputManager _inputManager;
        private readonly Game.UI.Windows.InventoryWindow.InventoryModel _inventoryModel;
        private readonly Zenject.SignalBus _signalBus;
        private readonly Game.UI.Windows.WindowManager _windowManager;
        private ulong _currentChestId;

        // Methods
        public ChestWindowController(ChestWindow chestWindow, Game.Managers.ConnectionManager.ConnectionManager connectionManager, Game.UI.Windows.InventoryWindow.InventoryModel inventoryModel, Game.UI.Windows.WindowManager windowManager, Game.Managers.InputManager.IInputManager inputManager, Game.Managers.EntityManager.EntityManager entityManager, Zenject.SignalBus signalBus) {
            _chestWindow = chestWindow;
            _connectionManager = connectionManager;
            _inventoryModel = inventoryModel;
            _windowManager = windowManager;
            _inputManager = inputManager;
            _entityManager = entityManager;
            _signalBus = signalBus;
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.RPCOpenChest, OnRPCOpenChest);
            _signalBus.Subscribe<ChestClickSignal>(OnChestClick);
            _signalBus.Subscribe<ChestUpdatedSignal>(OnChestUpdated);
            _signalBus.Subscribe<ChestTakeAllClickSignal>(OnChestTakeAllClicked);
        }

        public void Dispose() {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.RPCOpenChest, OnRPCOpenChest);
            _signalBus.Unsubscribe<ChestClickSignal>(OnChestClick);
            _signalBus.Unsubscribe<ChestUpdatedSignal>(OnChestUpdated);
            _signalBus.Unsubscribe<ChestTakeAllClickSignal>(OnChestTakeAllClicked);
        }

        public void Tick() {
            if (!_chestWindow.IsShowing()) {
                return;
            }

            // A missing player counts as standing at the origin. A chest entity that no longer
            // exists is placed at (1000,1000,1000), about 1732 units from the origin, so the
            // window closes on the next Tick.
            Game.Managers.EntityManager.Entities.IEntity playerEntity = _entityManager.PlayerEntity;
            UnityEngine.Vector3 playerPosition = playerEntity == null ? UnityEngine.Vector3.zero : playerEntity.GetTransform().position;
            UnityEngine.Vector3 chestPosition = _entityManager.GetById(_currentChestId)?.GetTransform().position ?? UnityEngine.Vector3.one * 1000f;
            if (UnityEngine.Vector3.Distance(playerPosition, chestPosition) > 5f) {
                _chestWindow.Hide();
            }
        }

        private void OnChestTakeAllClicked() {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage {
                MessageType = ServerDefinitions.MessageType.InputGetAllFromChest,
                Content = new InputGetAllFromChest { Id = _currentChestId }
            });
        }

        private void OnChestUpdated(ChestUpdatedSignal signal) {
            // Updates for any other chest, or while the window is closed, are dropped.
            if (signal.Id == _currentChestId && _chestWindow.IsShowing()) {
                _chestWindow.Refresh(signal.Slots);
            }
        }

        private void OnChestClick(ChestClickSignal signal) {
            // With Control held and an empty cursor, the clicked item is taken straight from the
            // chest. Otherwise the chest slot and the cursor are swapped, and Half is passed
            // through from the input manager's inventory half modifier.
            if (_inputManager.GetControlKeyIsPressed() && _inventoryModel.IsCursorEmpty()) {
                _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage {
                    MessageType = ServerDefinitions.MessageType.InputGetItemFromChest,
                    Content = new InputGetItemFromChest { Id = _currentChestId, Index = signal.Index }
                });
                return;
            }
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage {
                MessageType = ServerDefinitions.MessageType.InputSwapChestItemAndCursor,
                Content = new InputSwapChestItemAndCursor { Id = _currentChestId, Index = signal.Index, Half = _inputManager.GetInventoryHalfModifier() }
            });
        }

        private void OnRPCOpenChest(ServerDefinitions.NetworkMessage obj) {
            // The id is stored even if the entity turns out not to provide a chest controller; in
            // that case no window opens.
            _currentChestId = ((RPCOpenChest)obj.Content).Id;
            IChestControllerProvider provider = _entityManager.GetById(_currentChestId) as IChestControllerProvider;
            if (provider != null) {
                IChestController controller = provider.GetController();
                // The inventory opens first and the slots are filled before Show. RefreshLayout
                // comes after Show because Unity cannot start a coroutine on an inactive
                // GameObject.
                _windowManager.Show<Game.UI.Windows.InventoryWindow.Views.InventoryView>();
                _chestWindow.Refresh(controller.GetItems());
                _windowManager.Show<ChestWindow>();
                _chestWindow.RefreshLayout();
            }
        }

        public ulong GetCurrentChestId() {
            return _currentChestId;
        }
    }

    public class ChestWindowInstaller : Zenject.Installer<ChestWindowInstaller> {
        // Methods
        public override void InstallBindings() {
            Zenject.SignalExtensions.DeclareSignal<ChestClickSignal>(Container);
            Zenject.SignalExtensions.DeclareSignal<ChestUpdatedSignal>(Container);
            Zenject.SignalExtensions.DeclareSignal<ChestTakeAllClickSignal>(Container);
            // NonLazy creates the controller at install time, so it is already listening for
            // RPCOpenChest before any chest is opened.
            Container.BindInterfacesAndSelfTo<ChestWindowController>().AsSingle().NonLazy();
            // The window is not instantiated here; it is the existing component found among the
            // game canvas's children.
            Container.BindInterfacesAndSelfTo<ChestWindow>()
                .FromMethod<ChestWindow>(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().GetComponentInChildren<ChestWindow>());
        }
    }
}
