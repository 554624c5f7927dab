/*
 * Displays the ammunition icon and count for the weapon in the selected inventory slot. The
 * display registers itself with the window manager and listens on the signal bus. A change of
 * selected slot decides whether it is visible and which bullet item type it tracks. A change in
 * slot contents refreshes the count. Show and Hide only toggle the GameObject, and IsShowing reads
 * activeSelf.
 */
namespace Game.UI.Windows.BulletDisplay {
    public class BulletDisplay : UnityEngine.MonoBehaviour, Game.UI.Windows.Interfaces.IWindow {
        // Fields
        private ServerDefinitions.ItemType _bulletItemType;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI _count;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image _icon;
        private Game.UI.Windows.InventoryWindow.InventoryModel _inventoryModel;
        private Game.Managers.ItemManager.ItemManager _itemManager;
        private Zenject.SignalBus _signalBus;
        private Game.Managers.SpriteAtlasManager.SpriteLoader _spriteLoader;

        // Methods
        public void Show(params object[] args) {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public bool IsShowing() {
            return gameObject.activeSelf;
        }

        [Zenject.InjectAttribute]
        public void Construct(Game.Managers.ItemManager.ItemManager itemManager, Game.UI.Windows.InventoryWindow.InventoryModel inventoryModel, Game.UI.Windows.WindowManager windowManager, Game.Managers.SpriteAtlasManager.SpriteLoader spriteLoader, Zenject.SignalBus signalBus) {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inventoryModel = inventoryModel;
            _itemManager = itemManager;
            _signalBus.Subscribe<Game.UI.Windows.InventoryWindow.Signals.InventorySelectedSlotChangedSignal>(OnInventorySelectedSlotChanged);
            _signalBus.Subscribe<Game.UI.Windows.InventoryWindow.Signals.InventorySlotChangedSignal>(OnInventorySlotChanged);
            // Registration lets the window manager show and hide this display like any other
            // window.
            windowManager.RegisterWindow(this);
        }

        public ServerDefinitions.ItemType GetCurrentItemType() {
            return _bulletItemType;
        }

        private void OnInventorySlotChanged(Game.UI.Windows.InventoryWindow.Signals.InventorySlotChangedSignal signal) {
            // The count is also refreshed when any slot drops to zero, since an emptied slot may
            // have held these bullets. The text changes only while visible; a later selection
            // change rewrites it anyway through OnBulletItemTypeChanged.
            if (signal.ItemType == _bulletItemType || signal.Count == 0) {
                if (gameObject.activeSelf) {
                    _count.text = _inventoryModel.GetItemCount(_bulletItemType).ToString();
                }
            }
        }

        private void OnInventorySelectedSlotChanged(Game.UI.Windows.InventoryWindow.Signals.InventorySelectedSlotChangedSignal signal) {
            // The display hides for an empty slot or for any item whose action type is neither
            // RangedWeapon nor TripleBulletWeapon, so any other weapon or tool hides it.
            if (signal.Slot.IsEmpty()
                || (_itemManager.GetDefinition(signal.Slot.ItemType).ItemActionType != Game.Managers.ItemManager.ItemManager.ItemActionType.RangedWeapon
                    && _itemManager.GetDefinition(signal.Slot.ItemType).ItemActionType != Game.Managers.ItemManager.ItemManager.ItemActionType.TripleBulletWeapon)) {
                Hide();
                return;
            }
            // The display is shown before the bullet type is set, so the count written next
            // belongs to the newly selected weapon's ammunition.
            Show();
            _bulletItemType = _itemManager.GetDefinition(signal.Slot.ItemType).BulletItemType;
            OnBulletItemTypeChanged();
        }

        private void OnBulletItemTypeChanged() {
            // The sprite name is the bullet item type's enum name in lower case, looked up in the
            // "Inventory" atlas.
            _icon.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", _bulletItemType.ToString().ToLower());
            _count.text = _inventoryModel.GetItemCount(_bulletItemType).ToString();
        }

        public void OnDestroy() {
            _signalBus?.TryUnsubscribe<Game.UI.Windows.InventoryWindow.Signals.InventorySelectedSlotChangedSignal>(OnInventorySelectedSlotChanged);
            _signalBus?.TryUnsubscribe<Game.UI.Windows.InventoryWindow.Signals.InventorySlotChangedSignal>(OnInventorySlotChanged);
        }
    }
}
