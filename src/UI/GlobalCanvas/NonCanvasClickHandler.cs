/*
 * Holds the signal bus and input manager for a per-frame Tick hook, and declares the empty
 * NonCanvasClickSignal class, which serves only as a signal type.
 */
using Game.Managers.InputManager;
using UnityEngine;
using Zenject;
using Input = UnityEngine.Input;

namespace Game.UI.GlobalCanvas
{
    public class NonCanvasClickHandler : ITickable
    {
        private readonly SignalBus _signalBus;
        private readonly IInputManager _inputManager;

        public NonCanvasClickHandler(
            SignalBus signalBus,
            IInputManager inputManager
            )
        {
            _signalBus = signalBus;
            _inputManager = inputManager;
        }

        /// <summary>
        /// Zenject calls this once per frame when the class is bound as an ITickable.
        /// </summary>
        public void Tick()
        {
        }
    }

    public class NonCanvasClickSignal
    {
    }
}
