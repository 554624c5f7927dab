/*
 * Turns inventory, equipment, hat and shield clicks and keyboard input into network requests to
 * the server. The controller only reads the inventory model and never changes it. Zenject calls
 * Initialize to subscribe to six UI signals, Tick every frame and Dispose to remove the same
 * subscriptions. Behaviour depends on GetMode: while the inventory window is hidden the controller
 * is in Gameplay mode and handles slot selection and dropping, and while it is shown it is in
 * Editing mode, where hat, shield and Ctrl-click chest moves apply. The cursor state decides
 * between selecting, swapping, moving to a chest and dropping.
 */
using System;
using Game.Managers.ConnectionManager;
using Game.Managers.InputManager;
using Game.UI.GlobalCanvas;
using Game.UI.Windows.ChestWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using ServerDefinitions;
using Zenject;

namespace Game.UI.Windows.InventoryWindow
{
    /// <summary>
    /// Zenject calls Initialize once after construction, Tick once per frame and Dispose at
    /// teardown. The signal handlers below are only live between Initialize and Dispose.
    /// </summary>
    class InventoryController : ITickable, IInitializable, IDisposable
    {
        /// <summary>
        /// Supplies the id of the open chest for Ctrl-click moves into it.
        /// </summary>
        readonly ChestWindowController _chestController;
        readonly ConnectionManager _connectionManager;
        readonly IInputManager _inputManager;
        /// <summary>
        /// Only the cursor state and the selected slot index are read from the model.
        /// </summary>
        readonly InventoryModel _inventoryModel;
        readonly InventoryView _inventoryView;
        readonly SignalBus _signalBus;
        readonly WindowManager _windowManager;

        public InventoryController(
            InventoryModel inventoryModel,
            InventoryView inventoryView,
            IInputManager inputManager,
            ConnectionManager connectionManager,
            WindowManager windowManager, ChestWindowController chestController,
            SignalBus signalBus
        )
        {
            _inventoryModel = inventoryModel;
            _inventoryView = inventoryView;
            _inputManager = inputManager;
            _connectionManager = connectionManager;
            _windowManager = windowManager;
            _signalBus = signalBus;
            _chestController = chestController;
        }

        /// <summary>
        /// Must remove exactly the handlers that Initialize added, or a handler would keep firing
        /// after this controller is disposed.
        /// </summary>
        public void Dispose()
        {
            _signalBus.Unsubscribe<ShieldClickSignal>(OnShieldClick);
            _signalBus.Unsubscribe<InventoryClickSignal>(OnInventoryClick);
            _signalBus.Unsubscribe<EquipmentClickSignal>(OnEquipmentClick);
            _signalBus.Unsubscribe<HatClickSignal>(OnHatClick);
            _signalBus.Unsubscribe<InventoryCloseRequestSignal>(OnInventoryCloseClick);
            _signalBus.Unsubscribe<NonCanvasClickSignal>(OnOuterClick);
        }

        /// <summary>
        /// Each signal maps to one handler, so any subscription added here needs a matching
        /// Unsubscribe in Dispose.
        /// </summary>
        public void Initialize()
        {
            _signalBus.Subscribe<ShieldClickSignal>(OnShieldClick);
            _signalBus.Subscribe<InventoryClickSignal>(OnInventoryClick);
            _signalBus.Subscribe<EquipmentClickSignal>(OnEquipmentClick);
            _signalBus.Subscribe<HatClickSignal>(OnHatClick);
            _signalBus.Subscribe<InventoryCloseRequestSignal>(OnInventoryCloseClick);
            _signalBus.Subscribe<NonCanvasClickSignal>(OnOuterClick);
        }

        public void Tick()
        {
            // While an item is held on the cursor, pointer events are consumed so gameplay
            // does not act on them.
            if (_inventoryModel.IsCursorEmpty() == false)
            {
                _inputManager.EatPointerEvent();
            }

            // Gameplay mode means the inventory window is hidden, so keys act on the slots
            // directly.
            if (GetMode() == InventoryMode.Gameplay)
            {
                // A result of -1 means no equipment key was pressed this frame. The key is ignored
                // while the team window's input or the chat or generic input window has focus, so
                // typing digits does not switch slots.
                if (_inputManager.GetEquipmentButtonPressed() > -1 &&
                    _windowManager.GetWindow<TeamWindow.TeamWindow>().IsInputFocused() == false &&
                    _windowManager.GetWindow<UIChatInputWindow>().IsShowing() == false &&
                    _windowManager.GetWindow<UIGenericInputWindow>().IsShowing() == false
                   )
                {
                    _connectionManager.SendMessage(new NetworkMessage
                    {
                        MessageType = MessageType.InputSelectInventoryMessage,
                        Content = new InputSelectInventoryMessage()
                        {
                            Index = _inputManager.GetEquipmentButtonPressed()
                        },
                    });
                }

                if (_inputManager.IsDropButtonWasPressed())
                {
                    _connectionManager.SendMessage(new NetworkMessage
                    {
                        MessageType = MessageType.InputDropCurrentItem,
                        Content = new InputDropCurrentItem()
                    });
                }

                // Selection cycles through slots 0 to 9: from 4 the request is for 5, and from 9
                // it wraps to 0. Only a request is sent, and the model's selected index is not
                // changed here.
                if (_inputManager.IsMoveInventorySelectionForwardButtonPressed())
                {
                    if (_inventoryModel.GetSelectedIndex() < 9)
                    {
                        _connectionManager.SendMessage(new NetworkMessage
                        {
                            MessageType = MessageType.InputSelectInventoryMessage,
                            Content = new InputSelectInventoryMessage()
                            {
                                Index = _inventoryModel.GetSelectedIndex() + 1
                            },
                        });
                    }
                    else
                    {
                        _connectionManager.SendMessage(new NetworkMessage
                        {
                            MessageType = MessageType.InputSelectInventoryMessage,
                            Content = new InputSelectInventoryMessage()
                            {
                                Index = 0
                            },
                        });
                    }
                }

                // This mirrors the forward wrap going backward: from 0 the request is for 9, and
                // from 6 it is for 5.
                if (_inputManager.IsMoveInventorySelectionBackwardButtonPressed())
                {
                    if (_inventoryModel.GetSelectedIndex() == 0)
                    {
                        _connectionManager.SendMessage(new NetworkMessage
                        {
                            MessageType = MessageType.InputSelectInventoryMessage,
                            Content = new InputSelectInventoryMessage()
                            {
                                Index = 9
                            },
                        });
                    }
                    else
                    {
                        _connectionManager.SendMessage(new NetworkMessage
                        {
                            MessageType = MessageType.InputSelectInventoryMessage,
                            Content = new InputSelectInventoryMessage()
                            {
                                Index = _inventoryModel.GetSelectedIndex() - 1
                            },
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Hat and shield clicks only act in Editing mode, where they ask the server to swap that
        /// slot with whatever is on the cursor.
        /// </summary>
        void OnHatClick()
        {
            if (GetMode() == InventoryMode.Editing)
            {
                _connectionManager.SendMessage(new NetworkMessage
                {
                    MessageType = MessageType.InputSwapHatAndCursor,
                    Content = new InputSwapHatAndCursor()
                });
            }
        }

        void OnShieldClick()
        {
            if (GetMode() == InventoryMode.Editing)
            {
                _connectionManager.SendMessage(new NetworkMessage
                {
                    MessageType = MessageType.InputSwapShieldAndCursor,
                    Content = new InputSwapShieldAndCursor()
                });
            }
        }

        /// <summary>
        /// Uses the injected view directly, while GetMode looks up the same window type through the
        /// window manager.
        /// </summary>
        void OnInventoryCloseClick()
        {
            if (_inventoryView.IsShowing())
            {
                _windowManager.Hide(_inventoryView);
            }
        }

        /// <summary>
        /// Handles clicks outside the UI canvas. When an item is on the cursor, the click is
        /// consumed so gameplay does not act on it, and the server is asked to drop the held item.
        /// </summary>
        void OnOuterClick()
        {
            if (_inventoryModel.IsCursorEmpty() == false)
            {
                _inputManager.EatPointerEvent();
                _connectionManager.SendMessage(new NetworkMessage()
                {
                    MessageType = MessageType.InputDropFromCursor,
                    Content = new InputDropFromCursor()
                });
            }
        }

        /// <summary>
        /// A Ctrl-click on a slot, while a chest window is open and the cursor is empty, moves that
        /// slot's item into the current chest. Any other click swaps the slot with the cursor and
        /// passes along the input manager's half modifier.
        /// </summary>
        void OnInventoryClick(
            InventoryClickSignal signal
        )
        {
            if (_windowManager.GetWindow<ChestWindow.ChestWindow>().IsShowing() &&
                _inputManager.GetControlKeyIsPressed() && _inventoryModel.IsCursorEmpty())
            {
                _connectionManager.SendMessage(
                    new NetworkMessage
                    {
                        MessageType = MessageType.InputPutItemToChest,
                        Content = new InputPutItemToChest()
                        {
                            Index = signal.Index,
                            Id = _chestController.GetCurrentChestId()
                        }
                    }
                );
                // Returning here keeps the Ctrl-click from also producing a swap.
                return;
            }

            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.InputSwapItemAndCursor,
                Content = new InputSwapItemAndCursor()
                {
                    Index = signal.Index,
                    Half = _inputManager.GetInventoryHalfModifier()
                }
            });
        }

        /// <summary>
        /// The mode-dependent handlers call this on every event, so the mode follows the window's
        /// visibility with no stored state.
        /// </summary>
        public InventoryMode GetMode()
        {
            if (_windowManager.GetWindow<InventoryView>().IsShowing() == false)
                return InventoryMode.Gameplay;

            return InventoryMode.Editing;
        }

        /// <summary>
        /// In Gameplay mode, an equipment click selects the slot when the cursor is empty, or swaps
        /// the slot with the cursor with Half forced to false when something is held. In Editing
        /// mode it behaves like OnInventoryClick.
        /// </summary>
        void OnEquipmentClick(
            EquipmentClickSignal signal
        )
        {
            if (GetMode() == InventoryMode.Gameplay)
            {
                if (_inventoryModel.IsCursorEmpty())
                {
                    _connectionManager.SendMessage(new NetworkMessage
                    {
                        MessageType = MessageType.InputSelectInventoryMessage,
                        Content = new InputSelectInventoryMessage()
                        {
                            Index = signal.Index
                        }
                    });
                    return;
                }

                _connectionManager.SendMessage(new NetworkMessage
                {
                    MessageType = MessageType.InputSwapItemAndCursor,
                    Content = new InputSwapItemAndCursor()
                    {
                        Index = signal.Index,
                        Half = false
                    }
                });
                return;
            }

            if (_windowManager.GetWindow<ChestWindow.ChestWindow>().IsShowing() &&
                _inputManager.GetControlKeyIsPressed() && _inventoryModel.IsCursorEmpty())
            {
                _connectionManager.SendMessage(
                    new NetworkMessage
                    {
                        MessageType = MessageType.InputPutItemToChest,
                        Content = new InputPutItemToChest()
                        {
                            Index = signal.Index,
                            Id = _chestController.GetCurrentChestId()
                        }
                    }
                );
                return;
            }

            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.InputSwapItemAndCursor,
                Content = new InputSwapItemAndCursor()
                {
                    Index = signal.Index,
                    Half = _inputManager.GetInventoryHalfModifier()
                }
            });
        }

        /// <summary>
        /// Computed on each call by GetMode from window visibility and never stored.
        /// </summary>
        public enum InventoryMode
        {
            Gameplay,
            Editing
        }
    }
}
