/*
 * Keeps the components of one entity and drives them: all of them, in registration order, for
 * Initialize and Dispose, a tickable subset for Tick, and a type-keyed map for lookups. Whether a
 * component ticks is asked only once, when it is registered.
 */
using System;
using System.Collections.Generic;

namespace Game.Managers.EntityManager.Entities.Classes
{
    public class ComponentManager
    {
        private readonly List<IComponent>              _components;
        private readonly Dictionary<Type, IComponent>  _componentsHash;
        private readonly List<IComponent>              _tickableComponents;

        public ComponentManager()
        {
            _components         = new List<IComponent>();
            _tickableComponents = new List<IComponent>();
            _componentsHash     = new Dictionary<Type, IComponent>();
        }
        
        public void Register(IComponent component)
        {
            _components.Add(component);
            if (component.IsTickable())
            {
                _tickableComponents.Add(component);
            }
            // Registering a second component of the same concrete type replaces the lookup entry,
            // while both stay in the initialize and dispose list.
            _componentsHash[component.GetType()] = component;
        }

        public void Register(IComponent component, Type bindType)
        {
            _components.Add(component);
            if (component.IsTickable())
            {
                _tickableComponents.Add(component);
            }
            // The component becomes reachable under both bindType, for example an interface, and
            // its concrete type.
            _componentsHash[bindType] = component;
            _componentsHash[component.GetType()] = component;
        }

        public void Initialize()
        {
            foreach (var component in _components)
            {
                component.Initialize();
            }
        }

        public void Tick()
        {
            for (int i = 0; i < _tickableComponents.Count; i++)
            {
                _tickableComponents[i].Tick();
            }
        }

        public IComponent Resolve(Type type)
        {
            // Throws KeyNotFoundException when nothing was registered under that type; TryResolve
            // is the non-throwing form.
            return _componentsHash[type];
        }

        public T Resolve<T>() where T : IComponent
        {
            return (T) _componentsHash[typeof(T)];
        }

        public T TryResolve<T>() where T : IComponent
        {
            if (_componentsHash.ContainsKey(typeof(T)))
            {
                return (T) _componentsHash[typeof(T)];
            }

            // Returns default, which is null for reference types.
            return default;
        }

        public void Dispose()
        {
            foreach (var component in _components)
            {
                component.Dispose();
            }
            
            // After clearing, every Resolve fails until components are registered again.
            _components.Clear();
            _tickableComponents.Clear();
            _componentsHash.Clear();
        }
    }
}
