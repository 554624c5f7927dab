// Replaces Zenject's pools and factories (Zenject.MemoryPool, MonoMemoryPool, PlaceholderFactory, MemoryPoolSettings).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public enum PoolExpandMethods
    {
        OneAtATime,
        Double,
        Disabled
    }

    public class MemoryPoolSettings
    {
        public int InitialSize;
        public int MaxSize = int.MaxValue;
        public PoolExpandMethods ExpandMethod;
    }

    internal interface IMemoryPoolSetup
    {
        void Setup(MemoryPoolSettings settings, Func<object> factory);
    }

    internal interface IPlaceholderFactory
    {
        void Setup(Func<object[], object> create);
    }

    public interface IMemoryPool
    {
        void Clear();

        void Despawn(object item);
    }

    public interface IMemoryPool<TValue> : IMemoryPool
    {
        TValue Spawn();

        void Despawn(TValue item);
    }

    public abstract class MemoryPoolBase<TContract> : IMemoryPool, IMemoryPoolSetup
    {
        private readonly Stack<TContract> _inactive = new Stack<TContract>();
        private readonly HashSet<TContract> _active = new HashSet<TContract>();
        private MemoryPoolSettings _settings = new MemoryPoolSettings();
        private Func<object> _factory;
        private bool _hasParent;
        private Transform _parent;
        internal bool IsMono;

        void IMemoryPoolSetup.Setup(MemoryPoolSettings settings, Func<object> factory)
        {
            _settings = settings;
            _factory = factory;
            for (int i = 0; i < settings.InitialSize; i++)
            {
                _inactive.Push(CreateItem());
            }
        }

        private TContract CreateItem()
        {
            if (_factory == null)
            {
                throw new ZenjectException($"Pool '{GetType()}' has no binding to create its items");
            }
            var item = (TContract)_factory();
            if (item == null)
            {
                throw new ZenjectException($"Pool '{GetType()}' got a null item from its factory");
            }
            OnCreated(item);
            return item;
        }

        protected TContract GetInternal()
        {
            if (_inactive.Count == 0)
            {
                if (_settings.ExpandMethod == PoolExpandMethods.Disabled)
                {
                    throw new ZenjectException($"Pool '{GetType()}' exceeded its fixed size");
                }
                int count = _settings.ExpandMethod == PoolExpandMethods.Double ? Math.Max(1, _active.Count) : 1;
                for (int i = 0; i < count; i++)
                {
                    _inactive.Push(CreateItem());
                }
            }
            TContract item = _inactive.Pop();
            _active.Add(item);
            OnSpawned(item);
            return item;
        }

        public void Despawn(TContract item)
        {
            // Only an item this pool handed out and has not taken back may return here; Zenject
            // itself only checks that the item is not already among the inactive ones.
            if (!_active.Remove(item))
            {
                throw new ZenjectException($"Tried to return an item to pool '{GetType()}' that is not spawned from it");
            }
            OnDespawned(item);
            if (_inactive.Count < _settings.MaxSize)
            {
                _inactive.Push(item);
            }
            else
            {
                OnDestroyed(item);
            }
        }

        void IMemoryPool.Despawn(object item) => Despawn((TContract)item);

        public void Clear()
        {
            while (_inactive.Count > 0)
            {
                OnDestroyed(_inactive.Pop());
            }
        }

        protected virtual void OnCreated(TContract item)
        {
            if (IsMono && item is Component component)
            {
                component.gameObject.SetActive(false);
                if (!_hasParent)
                {
                    _hasParent = true;
                    _parent = component.transform.parent;
                }
            }
        }

        protected virtual void OnDestroyed(TContract item)
        {
            if (IsMono && item is Component component)
            {
                Object.Destroy(component.gameObject);
            }
        }

        protected virtual void OnSpawned(TContract item)
        {
            if (IsMono && item is Component component)
            {
                component.gameObject.SetActive(true);
            }
        }

        protected virtual void OnDespawned(TContract item)
        {
            if (IsMono && item is Component component)
            {
                component.gameObject.SetActive(false);
                if (component.transform.parent != _parent)
                {
                    component.transform.SetParent(_parent, false);
                }
            }
        }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>, IMemoryPool<TValue>
    {
        public TValue Spawn()
        {
            TValue item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1)
        {
            TValue item = GetInternal();
            Reinitialize(param1, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TParam2, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2)
        {
            TValue item = GetInternal();
            Reinitialize(param1, param2, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            TValue item = GetInternal();
            Reinitialize(param1, param2, param3, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TValue item)
        {
        }
    }

    public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
    {
        public MonoMemoryPool()
        {
            IsMono = true;
        }
    }

    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
    {
        public MonoMemoryPool()
        {
            IsMono = true;
        }
    }

    public class MonoMemoryPool<TParam1, TParam2, TValue> : MemoryPool<TParam1, TParam2, TValue> where TValue : Component
    {
        public MonoMemoryPool()
        {
            IsMono = true;
        }
    }

    public class MonoMemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPool<TParam1, TParam2, TParam3, TValue> where TValue : Component
    {
        public MonoMemoryPool()
        {
            IsMono = true;
        }
    }

    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        private Func<object[], object> _create;

        void IPlaceholderFactory.Setup(Func<object[], object> create) => _create = create;

        protected TValue CreateInternal(params object[] args)
        {
            if (_create == null)
            {
                throw new ZenjectException($"Factory '{GetType()}' has no binding");
            }
            return (TValue)_create(args);
        }
    }

    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create() => CreateInternal();
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>
    {
        public virtual TValue Create(TParam1 param) => CreateInternal(param);
    }
}
