/*
 * Provides touch-based IInputManager input from two on-screen virtual joysticks. The joysticks
 * arrive through JoystickRegisterSignal and take their settings from MobileInputSettings. Each
 * frame, Tick feeds the touches into HandleTouch, which treats a short press as a tap and hands a
 * press held longer than MaxDoubleTapTime to HandleJoysticks. That method binds the finger to the
 * left or right joystick by screen half and keeps _touchJoystick in step with the finger's phase.
 * Movement and look directions come from the left and right joystick, while the keyboard-style
 * queries return false or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.EntityManager;
using Game.Managers.InputManager.VirtualJoystick;
using Game.UI.Windows;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow;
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
    public class MobileInputManager : IInputManager, ILateTickable, ITickable, IDisposable
    {
        private readonly IBuildingCursor _buildingCursor;
        private readonly EntityManager.EntityManager _entityManager;
        private readonly InventoryModel _inventoryModel;
        /// <summary>
        /// Fingers currently pressed but not yet driving a joystick, mapped to how long each has
        /// been held, in seconds.
        /// </summary>
        private readonly Dictionary<int, float> _actualTouches = new();
        private readonly MobileInputSettings _mobileInputSettings;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Finger id to the joystick that finger drives; a finger appears here only after it has
        /// been held long enough.
        /// </summary>
        private readonly Dictionary<int, VirtualJoystick.VirtualJoystick> _touchJoystick = new();
        /// <summary>
        /// Release positions of recent taps, kept until _lastTimeTap runs out.
        /// </summary>
        private readonly List<Vector2> _touchPositions = new();

        private readonly WindowManager _windowManager;
        private int _eatPointerEvent;

        private LeftJoystick _leftJoystick;
        /// <summary>
        /// Seconds left before _touchPositions is cleared; reset to MaxDoubleTapTime on each tap.
        /// </summary>
        private float _lastTimeTap;
        private RightJoystick _rightJoystick;

        public MobileInputManager(EntityManager.EntityManager entityManager, MobileInputSettings mobileInputSettings,
            IBuildingCursor buildingCursor, WindowManager windowManager, InventoryModel inventoryModel,
            SignalBus signalBus)
        {
            _windowManager = windowManager;
            _entityManager = entityManager;
            _inventoryModel = inventoryModel;
            _buildingCursor = buildingCursor;
            _mobileInputSettings = mobileInputSettings;
            _signalBus = signalBus;
            
            // Subscribed in the constructor and removed in Dispose, so joysticks registered at any
            // point after construction are picked up.
            _signalBus.Subscribe<JoystickRegisterSignal>(RegisterJoystick);
        }

        /// <summary>
        /// Assigns the joystick to its slot by concrete type and applies that side's settings. A
        /// joystick of another type is ignored, and a second registration for the same side
        /// replaces the first.
        /// </summary>
        public void RegisterJoystick(JoystickRegisterSignal signal)
        {
            if (signal.Joystick is RightJoystick)
            {
                _rightJoystick = (RightJoystick)signal.Joystick;
                _rightJoystick.SetSettings(_mobileInputSettings.RightJoystickSettings);
            }
            else if (signal.Joystick is LeftJoystick)
            {
                _leftJoystick = (LeftJoystick)signal.Joystick;
                _leftJoystick.SetSettings(_mobileInputSettings.LeftJoystickSettings);
            }
        }

        public Vector2 GetMovementDirection()
        {
            if (_windowManager.GetWindow<UIChatInputWindow>().IsShowing())
                return Vector2.zero;

            return _leftJoystick?.GetDirection() ?? Vector2.zero;
        }

        public Vector2 GetLookDirection()
        {
            // Unlike the desktop version, this is the right joystick's direction itself, not an
            // offset from the player's position; the player entity only decides whether any value
            // is returned.
            if (_entityManager.PlayerEntity != null)
                return _rightJoystick?.GetDirection() ?? Vector2.zero;
            return Vector2.zero;
        }

        public bool IsActionPressed()
        {
            // Uses the same gating as the desktop action: UI under the pointer, a visible building
            // cursor or a pending EatPointerEvent suppresses the right joystick's action.
            return _rightJoystick.IsAction()
                   && !EventSystem.current.IsPointerOverGameObject()
                   && !_buildingCursor.IsShowing()
                   && _eatPointerEvent <= 0;
        }

        public void Tick()
        {
            // While the building cursor shows, touches are not tracked except for releasing
            // joysticks, so a hold never becomes a joystick.
            if (!_buildingCursor.IsShowing())
            {
                foreach (var touch in Input.touches)
                    HandleTouch(touch.fingerId, touch.phase, touch.position);

                // Taps expire as a group. The timer runs only while taps are stored, and once it
                // drops below zero every stored position is cleared. For example, with
                // MaxDoubleTapTime 0.3, a second tap within 0.3 s of the first resets the timer
                // and keeps both.
                if (_touchPositions.Count > 0)
                {
                    _lastTimeTap -= Time.deltaTime;
                    if (_lastTimeTap < 0) _touchPositions.Clear();
                }
            }
            else
            {
                foreach (var touch in Input.touches)
                    if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        && _touchJoystick.ContainsKey(touch.fingerId))
                        HandleJoysticks(touch.fingerId, touch.phase, touch.position);
            }
        }

        /// <summary>
        /// Only Began adds a new finger, so a touch whose Began was not seen here, such as a finger
        /// already down when the building cursor hid, is never tracked.
        /// </summary>
        private void HandleTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            if (_touchJoystick.ContainsKey(fingerId))
            {
                HandleJoysticks(fingerId, phase, position);
                return;
            }

            if (_actualTouches.ContainsKey(fingerId))
            {
                if (phase is TouchPhase.Stationary or TouchPhase.Moved)
                {
                    // The held time is compared before it grows, so conversion happens one frame
                    // after the threshold is passed. With MaxDoubleTapTime 0.25 and 0.1 s frames,
                    // the stored time reads 0.1, 0.2 and 0.3, and the fourth held frame starts the
                    // joystick.
                    if (_actualTouches[fingerId] > _mobileInputSettings.MaxDoubleTapTime)
                    {
                        _actualTouches.Remove(fingerId);
                        // The finger is removed from _actualTouches before being passed on and is
                        // not yet in _touchJoystick, so HandleJoysticks starts a new joystick at
                        // the current position.
                        HandleJoysticks(fingerId, phase, position);
                        return;
                    }

                    _actualTouches[fingerId] += Time.deltaTime;
                }
                else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    // A finger released before the threshold counts as a tap, recorded at its
                    // release position.
                    _actualTouches.Remove(fingerId);
                    _touchPositions.Add(position);
                    _lastTimeTap = _mobileInputSettings.MaxDoubleTapTime;
                }
            }
            else
            {
                if (phase == TouchPhase.Began)
                    _actualTouches.Add(fingerId, 0f);
            }
        }

        private void HandleJoysticks(int fingerId, TouchPhase phase, Vector2 position)
        {
            // While an item sits on the inventory cursor, every active joystick is ended and no
            // new one is started.
            if (!_inventoryModel.IsCursorEmpty())
            {
                // The keys are copied first because removing entries while enumerating the
                // dictionary would throw.
                var keys = _touchJoystick.Keys.ToArray();
                
                foreach (var key in keys)
                {
                    _touchJoystick[key].End();
                    _touchJoystick.Remove(key);
                }
                return;
            }
            
            if (!_touchJoystick.ContainsKey(fingerId))
            {
                // The screen half decides the side. On a 1080-pixel-wide screen, x = 500 goes left
                // and x = 540 or more goes right.
                if (position.x < Screen.width / 2f)
                {
                    _leftJoystick.Began(fingerId, position);
                    _touchJoystick.Add(fingerId, _leftJoystick);
                }
                else
                {
                    _rightJoystick.Began(fingerId, position);
                    _touchJoystick.Add(fingerId, _rightJoystick);
                }
            }
            else
            {
                // A bound finger keeps its joystick only while it stays on that joystick's half,
                // and crossing the middle ends it. The right side tests x > width / 2, so a
                // right-joystick finger exactly on the midline ends its joystick.
                switch (phase)
                {
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        _touchJoystick[fingerId].End();
                        _touchJoystick.Remove(fingerId);
                        break;
                    case TouchPhase.Moved or TouchPhase.Stationary
                        when _touchJoystick[fingerId] is LeftJoystick && position.x < Screen.width / 2f:
                        _touchJoystick[fingerId].UpdatePosition(fingerId, position);
                        break;
                    case TouchPhase.Moved or TouchPhase.Stationary
                        when _touchJoystick[fingerId] is RightJoystick && position.x > Screen.width / 2f:
                        _touchJoystick[fingerId].UpdatePosition(fingerId, position);
                        break;
                    case TouchPhase.Moved or TouchPhase.Stationary:
                        _touchJoystick[fingerId].End();
                        _touchJoystick.Remove(fingerId);
                        break;
                    case TouchPhase.Began:
                        break;
                    // Any other phase value throws, so any new TouchPhase must be handled in this
                    // switch.
                    default: throw new NotImplementedException("Unknown touch phase");
                }
            }
        }

        /// <summary>
        /// The keyboard-style queries below have no touch equivalent here; they report false, or -1
        /// for the equipment slot.
        /// </summary>
        public bool IsOpenInventoryButtonWasPressed()
        {
            return false;
        }

        public bool IsCancelButtonWasPressed()
        {
            return false;
        }

        public bool IsMoveInventorySelectionBackwardButtonPressed()
        {
            return false;
        }

        public bool IsMoveInventorySelectionForwardButtonPressed()
        {
            return false;
        }

        public bool IsDropButtonWasPressed()
        {
            return false;
        }

        public bool IsInteractButtonWasPressed()
        {
            return false;
        }

        public bool IsClicked()
        {
            // && binds before ||. The result is true when the first entry in Input.touches ends
            // this frame, or when the left mouse button is released; other fingers ending do not
            // count.
            return Input.touches.Length != 0 && Input.touches[0].phase == TouchPhase.Ended || Input.GetMouseButtonUp(0);
        }

        public bool IsOpenBuildingWindowButtonWasPressed()
        {
            return false;
        }

        public bool IsOpenCraftWindowButtonWasPressed()
        {
            return false;
        }

        public bool IsOpenShopWindowButtonWasPressed()
        {
            return false;
        }

        public bool IsOpenChatWindowButtonPressed()
        {
            return false;
        }

        public void EatPointerEvent(int frameCount = 1)
        {
            // Works like the desktop counter: LateTick lowers it once per frame, after every Tick
            // has run.
            _eatPointerEvent = frameCount;
        }

        public bool GetInventoryHalfModifier()
        {
            return false;
        }

        public bool IsOpenTeamWindowButtonPressed()
        {
            return false;
        }

        public int GetEquipmentButtonPressed()
        {
            return -1;
        }

        public bool IsZoomOutButtonPressed()
        {
            return false;
        }

        public bool IsZoomInButtonPressed()
        {
            return false;
        }

        public bool IsOpenMapWindowButtonPressed()
        {
            return false;
        }

        public bool GetControlKeyIsPressed()
        {
            return false;
        }

        public void LateTick()
        {
            if (_eatPointerEvent > 0)
                _eatPointerEvent--;
        }

        public bool IsAnyWindowOpened()
        {
            // Unlike the desktop list, this check leaves out the generic input window.
            return _windowManager.GetWindow<UIChatInputWindow>().IsShowing()
                   || _windowManager.GetWindow<BuildingWindow>().IsShowing()
                   || _windowManager.GetWindow<CraftWindow>().IsShowing()
                   || _windowManager.GetWindow<ShopWindow>().IsShowing()
                   || _windowManager.GetWindow<TeamWindow>().IsShowing()
                   || _windowManager.GetWindow<MapWindow>().IsShowing()
                   || _windowManager.GetWindow<InventoryView>().IsShowing();
        }

        public bool IsChatInput()
        {
            return _windowManager.GetWindow<UIChatInputWindow>().IsShowing();
        }

        public bool IsTeamWindow()
        {
            return _windowManager.GetWindow<TeamWindow>().IsShowing();
        }

        private bool IsInventoryWindowOpened()
        {
            return _windowManager.GetWindow<InventoryView>().IsShowing();
        }

        public void Dispose()
        {
            // Removes the constructor's subscription so the signal bus stops calling into this
            // manager after disposal.
            _signalBus.Unsubscribe<JoystickRegisterSignal>(RegisterJoystick);
        }

        /// <summary>
        /// Serialized so the values can be set on the installer asset and bound into the container
        /// by InputManagerInstaller.
        /// </summary>
        [Serializable]
        public class MobileInputSettings
        {
            public VirtualJoystick.VirtualJoystick.JoystickSettings LeftJoystickSettings;
            public VirtualJoystick.VirtualJoystick.JoystickSettings RightJoystickSettings;
            /// <summary>
            /// Seconds a touch may be held and still count as a tap; also how long tap positions
            /// are kept after the last tap.
            /// </summary>
            public float MaxDoubleTapTime;
            public float RadiusDoubleTapTime;
        }
    }
}
