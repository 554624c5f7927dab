/*
 * Keeps a registry of windows and a list of the windows opened through it, and pauses the game
 * while any of them is open. Show<T> and Hide<T> find a registered window by type, show or hide
 * it, and update the opened list. The game is paused on a show and unpaused when the list empties
 * during Gameplay. Initialize subscribes to scene unload, which hides every showing window, and to
 * a command signal that runs against this container; Dispose removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using Game.Managers.GameManager;
using Game.Managers.SceneManager.Signals;
using Game.UI.Windows.Interfaces;
using Zenject;

namespace Game.UI.Windows
{
    public class WindowManager : IInitializable, IDisposable
    {
        private readonly DiContainer _container;
        private readonly GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Holds the windows opened through Show. Showing the same window twice adds it twice, and
        /// each Hide removes one entry.
        /// </summary>
        private readonly List<IWindow> _openedWindows = new List<IWindow>();

        private readonly List<IWindow> _windowList = new List<IWindow>();

        public WindowManager(GameManager gameManager, GamePauseManager gamePauseManager, SignalBus signalBus,
                             DiContainer container)
        {
            _gameManager      = gameManager;
            _gamePauseManager = gamePauseManager;
            _signalBus        = signalBus;
            _container        = container;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<SceneUnloadSignal>(OnSceneUnloaded);
            _signalBus.Unsubscribe<ExecuteCommandInGameContext>(OnExecuteCommand);
        }

        private void OnExecuteCommand(ExecuteCommandInGameContext obj)
        {
            // Lets a signal sender run code against this manager's DiContainer.
            obj.Command(_container);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<SceneUnloadSignal>(OnSceneUnloaded);
            _signalBus.Subscribe<ExecuteCommandInGameContext>(OnExecuteCommand);
        }

        /// <summary>
        /// Hides windows directly rather than through Hide(IWindow), so the pause flag is left
        /// unchanged.
        /// </summary>
        private void OnSceneUnloaded()
        {
            // hide all windows
            foreach (IWindow window in _windowList)
                if (window.IsShowing())
                    window.Hide();
            _openedWindows.Clear();
        }

        public void RegisterWindow(IWindow window)
        {
            _windowList.Add(window);
        }


        public bool IsRegistered<T>() where T : IWindow
        {
            foreach (IWindow window in _windowList)
                if (window is T)
                    return true;

            return false;
        }

        public T GetWindow<T>() where T : IWindow
        {
            foreach (IWindow window in _windowList)
            {
                Type type = window.GetType();
                // An exact type match wins over a derived one: with [DerivedWindow, BaseWindow]
                // registered, GetWindow<BaseWindow>() returns BaseWindow. When T is an interface,
                // no class counts as its subclass, so this pass already returns the first window
                // that implements it.
                if (window is T typedWindow && !type.IsSubclassOf(typeof(T))) return typedWindow;
            }

            foreach (IWindow window in _windowList)
                if (window is T typedWindow)
                    return typedWindow;


            // Show<T> and Hide<T> check IsRegistered first, so for them an unregistered type does
            // nothing instead of throwing this exception.
            throw new Exception($"Window {typeof(T)} is not registered.");
        }

        public void Show<T>(params object[] args) where T : IWindow
        {
            if (IsRegistered<T>())
            {
                T window = GetWindow<T>();
                window.Show(args);
                _openedWindows.Add(window);

                if (!_gamePauseManager.IsPaused()) _gamePauseManager.GamePaused = true;
            }
        }

        public void Hide<T>() where T : IWindow
        {
            if (IsRegistered<T>())
            {
                T window = GetWindow<T>();
                Hide(window);
            }
        }

        public void Hide(IWindow window)
        {
            foreach (IWindow registeredWindow in _windowList)
                if (registeredWindow == window)
                {
                    window.Hide();
                    break;
                }

            // Removal happens even if the window was not registered, so the unpause check still
            // runs.
            _openedWindows.Remove(window);
            if (_openedWindows.Count == 0 &&
                _gameManager.GetCurrentState() == GameState.Gameplay) _gamePauseManager.GamePaused = false;
        }
    }
}
