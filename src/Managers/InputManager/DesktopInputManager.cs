/*
 * Reads desktop keyboard and mouse state through Unity's legacy Input class and answers the
 * IInputManager queries that the game polls each frame. Most queries combine a key or button check
 * with window state from WindowManager, so gameplay keys are ignored while chat, menus or the
 * inventory are open. The only mutable state, _eatPointerEvent, is set by EatPointerEvent and
 * counted down in LateTick, which lets a caller suppress the primary action for a number of
 * frames. GetLookDirection turns the mouse position into a world-space vector relative to the
 * player entity.
 */
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.CameraManager;
using Game.UI.Windows;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.Managers.InputManager
{
    public class DesktopInputManager : IInputManager, ILateTickable
    {
        private readonly IBuildingCursor _buildingCursor;
        private readonly EntityManager.EntityManager _entityManager;
        private readonly MainCamera _mainCamera;
        private readonly WindowManager _windowManager;

        /// <summary>
        /// Frames left during which IsActionPressed reports false; zero or below means no
        /// suppression.
        /// </summary>
        private int _eatPointerEvent;

        public DesktopInputManager(MainCamera mainCamera, EntityManager.EntityManager entityManager,
            IBuildingCursor buildingCursor, WindowManager windowManager)
        {
            _windowManager = windowManager;
            _mainCamera = mainCamera;
            _entityManager = entityManager;
            _buildingCursor = buildingCursor;
        }


        public Vector2 GetMovementDirection()
        {
            // Movement is zeroed while the chat input window shows, so keys typed into chat do not
            // move the player.
            if (_windowManager.GetWindow<UIChatInputWindow>().IsShowing())
                return Vector2.zero;

            // Raw axes skip Unity's smoothing, so with keys each component is -1, 0 or 1, and a
            // diagonal such as (1, 1) is returned unnormalized with a length of about 1.41.
            return new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        }

        /// <summary>
        /// Returns the unnormalized vector from the player to the mouse's world point; for example,
        /// a mouse at (5, 3) and a player at (2, 1) give (3, 2). Returns zero when no player entity
        /// exists.
        /// </summary>
        public Vector2 GetLookDirection()
        {
            if (_entityManager.PlayerEntity != null)
            {
                // The casts drop z, so only the x/y plane counts.
                var mousePosition = (Vector2)_mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition);
                var playerPosition = (Vector2)_entityManager.PlayerEntity.GetTransform().position;

                return mousePosition - playerPosition;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// True while the left button is held, the pointer is not over a UI object, the building
        /// cursor is hidden and no EatPointerEvent suppression is pending.
        /// </summary>
        public bool IsActionPressed()
        {
            return Input.GetMouseButton(0)
                   && !EventSystem.current.IsPointerOverGameObject()
                   && !_buildingCursor.IsShowing()
                   && _eatPointerEvent <= 0;
        }

        public bool IsOpenInventoryButtonWasPressed()
        {
            return Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.Tab);
        }

        public bool IsCancelButtonWasPressed()
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }

        public bool IsMoveInventorySelectionBackwardButtonPressed()
        {
            // A positive axis (wheel up) moves the selection backward and a negative one moves it
            // forward; both are ignored while any window checked by IsAnyWindowOpened shows.
            return Input.GetAxis("Mouse ScrollWheel") > 0f && !IsAnyWindowOpened();
        }

        public bool IsMoveInventorySelectionForwardButtonPressed()
        {
            return Input.GetAxis("Mouse ScrollWheel") < 0f && !IsAnyWindowOpened();
        }

        public bool IsDropButtonWasPressed()
        {
            return Input.GetKeyDown(KeyCode.T) && !IsAnyWindowOpened();
        }

        public bool IsInteractButtonWasPressed()
        {
            // Only the chat, team and generic input windows block E here; other open windows do
            // not.
            return Input.GetKeyDown(KeyCode.E) && !IsChatInput() && !IsTeamWindow() && !IsGenericInput();
        }

        public bool IsOpenBuildingWindowButtonWasPressed()
        {
            return Input.GetKeyDown(KeyCode.B);
        }

        public bool IsOpenCraftWindowButtonWasPressed()
        {
            return Input.GetKeyDown(KeyCode.C);
        }

        public bool IsOpenShopWindowButtonWasPressed()
        {
            return Input.GetKeyDown(KeyCode.J);
        }

        public bool IsOpenChatWindowButtonPressed()
        {
            return Input.GetKeyDown(KeyCode.Return) && !_windowManager.GetWindow<UIChatInputWindow>().IsShowing();
        }

        /// <summary>
        /// Overwrites rather than adds to the counter. A call with 2 during a frame's Tick blocks
        /// IsActionPressed for the rest of that frame and all of the next, since LateTick removes
        /// one per frame.
        /// </summary>
        public void EatPointerEvent(int frameCount = 1)
        {
            _eatPointerEvent = frameCount;
        }

        /// <summary>
        /// True for either Shift key or the left Control key; right Control is not checked here.
        /// </summary>
        public bool GetInventoryHalfModifier()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ||
                   Input.GetKey(KeyCode.LeftControl);
        }

        public bool IsOpenTeamWindowButtonPressed()
        {
            return Input.GetKeyDown(KeyCode.M);
        }

        /// <summary>
        /// Top-row digits 1 to 9 map to slots 0 to 8 and 0 maps to 9, and -1 means none. If several
        /// are pressed in one frame, the first key checked (1 first) wins.
        /// </summary>
        public int GetEquipmentButtonPressed()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
                return 0;

            if (Input.GetKeyDown(KeyCode.Alpha2))
                return 1;

            if (Input.GetKeyDown(KeyCode.Alpha3))
                return 2;

            if (Input.GetKeyDown(KeyCode.Alpha4))
                return 3;

            if (Input.GetKeyDown(KeyCode.Alpha5))
                return 4;

            if (Input.GetKeyDown(KeyCode.Alpha6))
                return 5;

            if (Input.GetKeyDown(KeyCode.Alpha7))
                return 6;

            if (Input.GetKeyDown(KeyCode.Alpha8))
                return 7;

            if (Input.GetKeyDown(KeyCode.Alpha9))
                return 8;

            if (Input.GetKeyDown(KeyCode.Alpha0))
                return 9;

            return -1;
        }

        public bool IsZoomOutButtonPressed()
        {
            return (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus)) && !IsAnyWindowOpened();
        }

        public bool IsZoomInButtonPressed()
        {
            // && binds tighter than ||, so this reads Plus, or keypad Plus, or Equals with either
            // Shift held. The result then also requires that no window is open.
            return (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus) ||
                    Input.GetKeyDown(KeyCode.Equals) &&
                    (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) && !IsAnyWindowOpened();
        }

        public bool IsOpenMapWindowButtonPressed()
        {
            return Input.GetKeyDown(KeyCode.P);
        }

        public bool GetControlKeyIsPressed()
        {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        }

        /// <summary>
        /// Runs after all Tick calls each frame, so suppression set during a frame still covers
        /// reads later in that same frame.
        /// </summary>
        public void LateTick()
        {
            if (_eatPointerEvent > 0)
                _eatPointerEvent--;
        }


        /// <summary>
        /// Checks the chat, building, craft, shop, team, map, generic input and inventory windows;
        /// used to gate scrolling, dropping and zooming.
        /// </summary>
        public bool IsAnyWindowOpened()
        {
            return _windowManager.GetWindow<UIChatInputWindow>().IsShowing()
                   || _windowManager.GetWindow<BuildingWindow>().IsShowing()
                   || _windowManager.GetWindow<CraftWindow>().IsShowing()
                   || _windowManager.GetWindow<ShopWindow>().IsShowing()
                   || _windowManager.GetWindow<TeamWindow>().IsShowing()
                   || _windowManager.GetWindow<MapWindow>().IsShowing()
                   || _windowManager.GetWindow<UIGenericInputWindow>().IsShowing()
                   || _windowManager.GetWindow<InventoryView>().IsShowing();
        }

        public bool IsClicked()
        {
            return Input.GetMouseButtonDown(0);
        }

        public bool IsChatInput()
        {
            return _windowManager.GetWindow<UIChatInputWindow>().IsShowing();
        }

        public bool IsGenericInput()
        {
            return _windowManager.GetWindow<UIGenericInputWindow>().IsShowing();
        }

        public bool IsTeamWindow()
        {
            return _windowManager.GetWindow<TeamWindow>().IsShowing();
        }

        private bool IsInventoryWindowOpened()
        {
            return _windowManager.GetWindow<InventoryView>().IsShowing();
        }
        
        
    }
}
