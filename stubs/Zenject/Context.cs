// Replaces Zenject's contexts, installers and kernel managers (Zenject.ProjectContext, GameObjectContext, *Installer, *Manager).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    internal interface IInstaller
    {
        void InstallBindings();
    }

    public abstract class InstallerBase : IInstaller
    {
        [Inject] protected DiContainer Container;

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) => container.Instantiate<TDerived>().InstallBindings();
    }

    public abstract class MonoInstaller : MonoBehaviour, IInstaller
    {
        [Inject] protected DiContainer Container;

        public virtual void InstallBindings()
        {
        }
    }

    /// <summary>
    /// In this stub this class is empty, unlike Zenject, whose generic MonoInstaller also adds
    /// static helpers for installing from a resource prefab.
    /// </summary>
    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        [Inject] protected DiContainer Container;

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    public class InitializableManager
    {
        private List<IInitializable> _items;
        private bool _initialized;

        [Inject]
        private void Construct(DiContainer container) => _items = container.ResolveAll(typeof(IInitializable), new InjectContext { ObjectType = GetType() }, true).Cast<IInitializable>().ToList();

        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            foreach (IInitializable item in _items)
            {
                item.Initialize();
            }
        }
    }

    public class DisposableManager
    {
        private List<IDisposable> _items;
        private bool _disposed;

        [Inject]
        private void Construct(DiContainer container) => _items = container.ResolveAll(typeof(IDisposable), new InjectContext { ObjectType = GetType() }, true).Cast<IDisposable>().ToList();

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].Dispose();
            }
        }
    }

    public class TickableManager
    {
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly List<ILateTickable> _lateTickables = new List<ILateTickable>();
        private bool _ticking;

        [Inject]
        private void Construct(DiContainer container)
        {
            var context = new InjectContext { ObjectType = GetType() };
            // In this stub tickables run in the order they were resolved, with no sort by
            // execution order, unlike Zenject's TickableManager, which orders tickables by their
            // bound execution order.
            _tickables.AddRange(container.ResolveAll(typeof(ITickable), context, true).Cast<ITickable>());
            _lateTickables.AddRange(container.ResolveAll(typeof(ILateTickable), context, true).Cast<ILateTickable>()
                .OrderBy(t => container.LateTickOrders.FirstOrDefault(o => o.Key.IsInstanceOfType(t)).Value));
        }

        public void Add(ITickable tickable) => _tickables.Add(tickable);

        public void Remove(ITickable tickable)
        {
            int index = _tickables.IndexOf(tickable);
            if (index < 0)
            {
                return;
            }
            if (_ticking)
            {
                _tickables[index] = null;
            }
            else
            {
                _tickables.RemoveAt(index);
            }
        }

        internal void Tick()
        {
            _ticking = true;
            try
            {
                int count = _tickables.Count;
                for (int i = 0; i < count; i++)
                {
                    _tickables[i]?.Tick();
                }
            }
            finally
            {
                _ticking = false;
                _tickables.RemoveAll(t => t == null);
            }
        }

        internal void LateTick()
        {
            foreach (ILateTickable tickable in _lateTickables.ToArray())
            {
                tickable.LateTick();
            }
        }
    }

    public abstract class Context : MonoBehaviour
    {
        private TickableManager _tickables;
        private DisposableManager _disposables;
        private bool _disposed;

        public DiContainer Container { get; private set; }

        internal void Launch(DiContainer container, IEnumerable<IInstaller> installers, IEnumerable<GameObject> roots, bool contextRoot, Component main = null, object[] args = null)
        {
            Container = container;
            container.Bind<TickableManager>().AsSingle();
            container.Bind<InitializableManager>().AsSingle();
            container.Bind<DisposableManager>().AsSingle();
            var done = new HashSet<object>();
            foreach (IInstaller installer in installers)
            {
                container.Inject(installer);
                done.Add(installer);
                installer.InstallBindings();
            }
            List<GameObject> rootList = roots.ToList();
            foreach (GameObject root in rootList)
            {
                container.InjectHierarchy(root, main, args, contextRoot, done);
            }
            container.ResolveRoots();
            foreach (GameObject root in rootList)
            {
                container.InjectHierarchy(root, main, args, contextRoot, done);
            }
            _tickables = container.Resolve<TickableManager>();
            _disposables = container.Resolve<DisposableManager>();
            container.Resolve<InitializableManager>().Initialize();
        }

        protected void Update()
        {
            if (!_disposed)
            {
                _tickables?.Tick();
            }
        }

        protected void LateUpdate()
        {
            if (!_disposed)
            {
                _tickables?.LateTick();
            }
        }

        protected void OnDestroy() => Dispose();

        public void Dispose()
        {
            if (_disposed || _disposables == null)
            {
                return;
            }
            _disposed = true;
            _disposables.Dispose();
        }
    }

    public class ProjectContext : Context
    {
        /// <summary>
        /// In this stub the project context is built on a new game object from the installers
        /// passed in, unlike Zenject, which loads a ProjectContext prefab from Resources on first
        /// use.
        /// </summary>
        public static ProjectContext Create(IEnumerable<ScriptableObjectInstaller> scriptableObjectInstallers, IEnumerable<MonoInstaller> monoInstallers)
        {
            var gameObject = new GameObject("ProjectContext");
            DontDestroyOnLoad(gameObject);
            var context = gameObject.AddComponent<ProjectContext>();
            context.Install(scriptableObjectInstallers, monoInstallers);
            return context;
        }

        public void Install(IEnumerable<ScriptableObjectInstaller> scriptableObjectInstallers, IEnumerable<MonoInstaller> monoInstallers)
        {
            List<MonoInstaller> monos = (monoInstallers ?? Enumerable.Empty<MonoInstaller>()).ToList();
            IEnumerable<IInstaller> installers = (scriptableObjectInstallers ?? Enumerable.Empty<ScriptableObjectInstaller>()).Cast<IInstaller>().Concat(monos);
            Launch(new DiContainer { DefaultParent = transform }, installers, monos.Select(m => m.gameObject).Distinct(), false);
        }
    }

    // A loaded scene's context: a child of the project context, disposed when its scene unloads.
    public class SceneContext : Context
    {
        /// <summary>
        /// In this stub a scene context exists only when this method builds one for a loaded scene,
        /// unlike Zenject, where a SceneContext component placed in the scene runs its installers
        /// on Awake.
        /// </summary>
        public static SceneContext Create(Scene scene, DiContainer parent, IEnumerable<ScriptableObjectInstaller> scriptableObjectInstallers, IEnumerable<MonoInstaller> monoInstallers)
        {
            var gameObject = new GameObject("SceneContext");
            SceneManager.MoveGameObjectToScene(gameObject, scene);
            var context = gameObject.AddComponent<SceneContext>();
            List<MonoInstaller> monos = monoInstallers.ToList();
            context.Launch(new DiContainer(parent) { DefaultParent = gameObject.transform },
                scriptableObjectInstallers.Cast<IInstaller>().Concat(monos), monos.Select(m => m.gameObject).Distinct(), false);
            return context;
        }
    }

    public class GameObjectContext : Context
    {
        [SerializeField] private List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();

        public List<MonoInstaller> MonoInstallers => _monoInstallers;

        internal void Run(DiContainer parent, Component main, object[] args)
        {
            IEnumerable<MonoInstaller> installers = _monoInstallers.Where(i => i != null).Concat(GetComponentsInChildren<MonoInstaller>(true)).Distinct();
            Launch(new DiContainer(parent) { DefaultParent = transform }, installers, new[] { gameObject }, true, main, args);
        }
    }
}
