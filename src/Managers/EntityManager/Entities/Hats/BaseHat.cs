/*
 * A pooled hat object that owns a small Zenject container of components. When first created it
 * builds that container, binds itself and the initializable/disposable managers, and lets
 * subclasses install components. It then resolves everything and keeps the resolved ITickables so
 * Tick can forward to them. On each spawn Reinitialize stores the owning entity, resets the sprite
 * tint and raises ReinitializeHandler. On despawn it clears the entity and raises
 * DespawnedHandler. Components use these two events to attach to and detach from a spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ServerDefinitions;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class BaseHat : MonoBehaviour, ITickable, IDisposable
    {
        public ItemType ItemType;
        protected DiContainer Container;


        protected IEntity _entity;
        protected DiContainer ParentContainer;
        private readonly List<ITickable> _components = new List<ITickable>();
        private ulong _parentId = UInt64.MaxValue;

        private SpriteRenderer _spriteRenderer;

        public void Dispose()
        {
            // Runs Dispose on the IDisposables bound in this hat's container, such as components
            // unhooking the hat's events.
            Container.Resolve<DisposableManager>().Dispose();
        }

        public void Tick()
        {
            foreach (var component in _components)
            {
                component.Tick();
            }
        }

        public event Action ReinitializeHandler;
        public event Action DespawnedHandler;

        public virtual ItemType GetItemType()
        {
            return ItemType;
        }

        public virtual void Reinitialize(IEntity p1)
        {
            // Restores full opacity that an earlier SetAlpha may have left on a reused pooled
            // instance.
            if (_spriteRenderer != null)
                _spriteRenderer.color = Color.white;
            _entity = p1;
            OnReinitializeHandler();
        }

        public virtual void OnDespawned()
        {
            _entity = null;
            OnDespawnedHandler();
        }

        protected virtual DiContainer CreateContainer(DiContainer parentContainer)
        {
            // parentContainer is ignored, so the hat's container has no parent. Install therefore
            // copies needed parent services in explicitly.
            return new DiContainer();
        }

        public virtual void OnCreated(DiContainer parentContainer)
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            ParentContainer = parentContainer;
            Container = CreateContainer(ParentContainer);

            // The order matters. Bindings must all exist before FlushBindings and ResolveRoots
            // build the NonLazy components. Initialize then runs on them, and only after that can
            // PostInstall read the created tickables.
            Container.BindInstance(this);
            Container.Bind<InitializableManager>().AsSingle().NonLazy();
            Container.Bind<DisposableManager>().AsSingle().NonLazy();

            Install();

            Container.FlushBindings();
            Container.ResolveRoots();
            Container.Resolve<InitializableManager>().Initialize();
            PostInstall();
        }

        protected virtual void PostInstall()
        {
            // Collected once at creation, so only tickables resolved by this point are ever
            // ticked.
            _components.AddRange(Container.ResolveAll<ITickable>());
        }


        protected virtual void Install()
        {
            // Rebound as instances because the hat's container does not inherit from the parent
            // container.
            Container.BindInstance(ParentContainer.Resolve<SignalBus>());
            Container.BindInstance(ParentContainer.Resolve<LevelManager.LevelManager>());
            Container.BindInterfacesAndSelfTo<HatScaleComponent>().AsSingle().NonLazy();
        }

        protected virtual void OnReinitializeHandler()
        {
            ReinitializeHandler?.Invoke();
        }

        protected virtual void OnDespawnedHandler()
        {
            DespawnedHandler?.Invoke();
        }


        public void SetAlpha(float visibilityValue)
        {
            if (_spriteRenderer != null)
            {
                // Also forces the RGB channels to white, dropping any tint along with the alpha
                // change.
                _spriteRenderer.color = new Color(1, 1, 1, visibilityValue);
            }
        }
    }
}
