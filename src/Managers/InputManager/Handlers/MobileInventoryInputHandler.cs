/*
 * Defers inventory slot exit actions on touch input. While the inventory window is showing, the
 * exit callback from an InventorySlotDownSignal is held and runs on the next click that does not
 * land on the joystick area. A click on the joystick area, and any inventory close request, fire
 * NonCanvasClickSignal instead. Signal subscriptions are made in Initialize and removed in
 * Dispose.
 */
using System;
using Game.Managers.InputManager.VirtualJoystick;
using Game.UI.GlobalCanvas;
using Game.UI.Windows;
using Game.UI.Windows.InventoryWindow.Signals;
using Game.UI.Windows.InventoryWindow.Views;
using UnityEngine;
using Zenject;

namespace Game.Managers.InputManager.Handlers
{
    public class MobileInventoryInputHandler : IInitializable, IDisposable, ITickable
    {
        private readonly IInputManager _inputManager;
        private readonly SignalBus _signalBus;
        private readonly JoysticksDisplay _joysticksDisplay;
        private readonly WindowManager _windowManager;

        /// <summary>
        /// Holds the exit callback until the next qualifying click. A newer slot signal overwrites
        /// an older one that has not run yet.
        /// </summary>
        private Action _action;
        private Action _actionReturn;

        public MobileInventoryInputHandler(IInputManager inputManager, SignalBus signalBus,
            JoysticksDisplay joysticksDisplay,WindowManager windowManager)
        {
            _inputManager = inputManager;
            _joysticksDisplay = joysticksDisplay;
            _signalBus = signalBus;
            _windowManager = windowManager;
        }

        private void OnInvetorySlotExit(InventorySlotDownSignal signal)
        {
            // With the inventory window closed, the exit runs at once instead of waiting for a
            // click.
            if (_windowManager.GetWindow<InventoryView>().IsShowing()) {
                _action = signal.Exit;
            } else{
                signal.Exit();
            }
        }

        private void OnInventoryCloseClick()
        {
            _signalBus.Fire<NonCanvasClickSignal>();
        }

        public void Tick()
        {
            // A null input manager counts as no click.
            if (_inputManager?.IsClicked() ?? false)
            {
                // Only the first touch is tested against the joystick area. With no active
                // touches, the click goes to the else branch and runs the held actions.
                if (Input.touches.Length > 0 && _joysticksDisplay.IsTarget(Input.touches[0].position))
                {
                    _signalBus.Fire<NonCanvasClickSignal>();
                }
                else
                {
                    _action?.Invoke();
                    _actionReturn?.Invoke();

                    // Both are cleared after running, so each held action runs at most once.
                    _action = null;
                    _actionReturn = null;
                }
            }
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<InventorySlotDownSignal>(OnInvetorySlotExit);
            _signalBus?.Unsubscribe<InventoryCloseRequestSignal>(OnInventoryCloseClick);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<InventorySlotDownSignal>(OnInvetorySlotExit);
            _signalBus?.Subscribe<InventoryCloseRequestSignal>(OnInventoryCloseClick);
        }
    }
}
